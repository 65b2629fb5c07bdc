// Stands in for DevExpress.XtraEditors.Repository (the RepositoryItem* settings reached through
// each editor's Properties), DevExpress.XtraEditors.Mask and DevExpress.XtraEditors.DXErrorProvider.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Mask
{
    /// <summary>
    /// Only None and RegEx exist in this stub. The DevExpress MaskType also has Numeric, DateTime,
    /// Simple, Regular and other kinds.
    /// </summary>
    public enum MaskType { None, RegEx }

    public class MaskProperties
    {
        private string editMask = "";
        private MaskType maskType;
        private RegexPrefixMatcher matcher;

        public string EditMask { get { return editMask; } set { editMask = value ?? ""; matcher = null; Changed?.Invoke(this, EventArgs.Empty); } }
        public MaskType MaskType { get { return maskType; } set { maskType = value; matcher = null; } }
        public bool ShowPlaceHolders { get; set; } = true;
        public bool UseMaskAsDisplayFormat { get; set; }
        internal event EventHandler Changed;

        /// <summary>True when the text can still grow into a match of a RegEx mask (always true without one).</summary>
        internal bool AcceptsPrefix(string text)
        {
            if (maskType != MaskType.RegEx || editMask.Length == 0)
                return true;
            if (matcher == null)
                matcher = new RegexPrefixMatcher(editMask);
            return matcher.IsPrefix(text);
        }
    }

    /// <summary>
    /// Small regular expression engine (literals, escapes, classes, groups, alternation and
    /// quantifiers) that tells whether a text is the beginning of some match of the whole pattern,
    /// which is how a RegEx mask decides to accept a keystroke.
    /// </summary>
    internal sealed class RegexPrefixMatcher
    {
        private sealed class State
        {
            public Func<char, bool> Accepts;
            public State Next;
            public List<State> Branches;
        }

        private abstract class Node { }
        private sealed class CharNode : Node { public Func<char, bool> Test; }
        private sealed class SeqNode : Node { public List<Node> Items = new List<Node>(); }
        private sealed class AltNode : Node { public List<Node> Options = new List<Node>(); }
        private sealed class RepNode : Node { public Node Item; public int Min; public int Max; }

        private readonly string pattern;
        private int pos;
        private readonly State start;

        public RegexPrefixMatcher(string pattern)
        {
            this.pattern = pattern;
            Node root = ParseAlt();
            start = Compile(root, new State());
        }

        public bool IsPrefix(string text)
        {
            HashSet<State> current = new HashSet<State>();
            AddClosure(current, start);
            foreach (char c in text)
            {
                HashSet<State> next = new HashSet<State>();
                foreach (State s in current)
                    if (s.Accepts != null && s.Accepts(c))
                        AddClosure(next, s.Next);
                if (next.Count == 0)
                    return false;
                current = next;
            }
            return true;
        }

        private static void AddClosure(HashSet<State> set, State s)
        {
            if (!set.Add(s) || s.Branches == null)
                return;
            foreach (State b in s.Branches)
                AddClosure(set, b);
        }

        private static State Compile(Node node, State next)
        {
            CharNode ch = node as CharNode;
            if (ch != null)
                return new State { Accepts = ch.Test, Next = next };
            SeqNode seq = node as SeqNode;
            if (seq != null)
            {
                for (int i = seq.Items.Count - 1; i >= 0; i--)
                    next = Compile(seq.Items[i], next);
                return next;
            }
            AltNode alt = node as AltNode;
            if (alt != null)
            {
                State split = new State { Branches = new List<State>() };
                foreach (Node option in alt.Options)
                    split.Branches.Add(Compile(option, next));
                return split;
            }
            RepNode rep = (RepNode)node;
            State tail;
            if (rep.Max < 0)
            {
                State loop = new State { Branches = new List<State>() };
                loop.Branches.Add(Compile(rep.Item, loop));
                loop.Branches.Add(next);
                tail = loop;
            }
            else
            {
                tail = next;
                for (int i = rep.Min; i < rep.Max; i++)
                    tail = new State { Branches = new List<State> { Compile(rep.Item, tail), next } };
            }
            for (int i = 0; i < rep.Min; i++)
                tail = Compile(rep.Item, tail);
            return tail;
        }

        private bool More { get { return pos < pattern.Length; } }

        private Node ParseAlt()
        {
            AltNode alt = new AltNode();
            alt.Options.Add(ParseSeq());
            while (More && pattern[pos] == '|')
            {
                pos++;
                alt.Options.Add(ParseSeq());
            }
            return alt.Options.Count == 1 ? alt.Options[0] : alt;
        }

        private Node ParseSeq()
        {
            SeqNode seq = new SeqNode();
            while (More && pattern[pos] != '|' && pattern[pos] != ')')
            {
                Node atom = ParseAtom();
                while (More && "*+?{".IndexOf(pattern[pos]) >= 0)
                {
                    char q = pattern[pos++];
                    int min = 0, max = -1;
                    if (q == '+') min = 1;
                    else if (q == '?') max = 1;
                    else if (q == '{')
                    {
                        int close = pattern.IndexOf('}', pos);
                        string[] parts = pattern.Substring(pos, close - pos).Split(',');
                        min = int.Parse(parts[0]);
                        max = parts.Length == 1 ? min : (parts[1].Length == 0 ? -1 : int.Parse(parts[1]));
                        pos = close + 1;
                    }
                    atom = new RepNode { Item = atom, Min = min, Max = max };
                }
                seq.Items.Add(atom);
            }
            return seq;
        }

        private Node ParseAtom()
        {
            char c = pattern[pos++];
            if (c == '(')
            {
                if (More && pattern[pos] == '?' && pos + 1 < pattern.Length && pattern[pos + 1] == ':')
                    pos += 2;
                Node inner = ParseAlt();
                pos++;
                return inner;
            }
            if (c == '[')
                return new CharNode { Test = ParseClass() };
            if (c == '.')
                return new CharNode { Test = x => x != '\n' };
            if (c == '\\')
                return new CharNode { Test = Escape(pattern[pos++]) };
            return new CharNode { Test = x => x == c };
        }

        private Func<char, bool> ParseClass()
        {
            bool negate = More && pattern[pos] == '^';
            if (negate)
                pos++;
            List<Func<char, bool>> tests = new List<Func<char, bool>>();
            bool first = true;
            while (More && (pattern[pos] != ']' || first))
            {
                first = false;
                char c = pattern[pos++];
                if (c == '\\')
                {
                    char e = pattern[pos++];
                    if ("dDwWsS".IndexOf(e) >= 0)
                    {
                        tests.Add(Escape(e));
                        continue;
                    }
                    c = Literal(e);
                }
                if (pos + 1 < pattern.Length && pattern[pos] == '-' && pattern[pos + 1] != ']')
                {
                    pos++;
                    char hi = pattern[pos++];
                    if (hi == '\\')
                        hi = Literal(pattern[pos++]);
                    char lo = c;
                    tests.Add(x => x >= lo && x <= hi);
                }
                else
                {
                    char one = c;
                    tests.Add(x => x == one);
                }
            }
            pos++;
            return x => tests.Exists(t => t(x)) != negate;
        }

        private static char Literal(char e)
        {
            switch (e)
            {
                case 't': return '\t';
                case 'n': return '\n';
                case 'r': return '\r';
                default: return e;
            }
        }

        private static Func<char, bool> Escape(char e)
        {
            switch (e)
            {
                case 'd': return char.IsDigit;
                case 'D': return x => !char.IsDigit(x);
                case 'w': return x => char.IsLetterOrDigit(x) || x == '_';
                case 'W': return x => !(char.IsLetterOrDigit(x) || x == '_');
                case 's': return char.IsWhiteSpace;
                case 'S': return x => !char.IsWhiteSpace(x);
                default:
                    char l = Literal(e);
                    return x => x == l;
            }
        }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>The error icon an editor shows after a cancelled validation.</summary>
    public class DXErrorProvider : ErrorProvider
    {
        public DXErrorProvider()
        {
            BlinkStyle = ErrorBlinkStyle.NeverBlink;
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// Settings and events shared by every editor. Events declared here are the editor's own
    /// events: they are raised with the editor as sender.
    /// </summary>
    public class RepositoryItem : ISupportInitialize
    {
        private bool readOnly;
        private int initCount;

        public RepositoryItem()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += delegate { OnChanged(); };
            LookAndFeel = new UserLookAndFeel();
        }

        internal Control OwnerEdit { get; set; }
        internal event EventHandler Changed;
        public AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; OnChanged(); } }

        public event CancelEventHandler Validating;
        public event EventHandler EditValueChanged;

        internal void RaiseValidating(CancelEventArgs e) { Validating?.Invoke(OwnerEdit, e); }
        internal void RaiseEditValueChanged() { EditValueChanged?.Invoke(OwnerEdit, EventArgs.Empty); }

        protected void OnChanged()
        {
            if (initCount == 0)
                Changed?.Invoke(this, EventArgs.Empty);
        }

        public void BeginInit() { initCount++; }

        public void EndInit()
        {
            if (initCount > 0 && --initCount == 0)
                OnChanged();
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;
        private CharacterCasing characterCasing;
        private char passwordChar;
        private bool autoHeight = true;
        private string nullText = "";

        public RepositoryItemTextEdit()
        {
            Mask = new MaskProperties();
        }

        public MaskProperties Mask { get; private set; }
        public int MaxLength { get { return maxLength; } set { maxLength = value; OnChanged(); } }
        public CharacterCasing CharacterCasing { get { return characterCasing; } set { characterCasing = value; OnChanged(); } }
        public char PasswordChar { get { return passwordChar; } set { passwordChar = value; OnChanged(); } }
        public bool ValidateOnEnterKey { get; set; }
        public bool AutoHeight { get { return autoHeight; } set { autoHeight = value; OnChanged(); } }
        public string NullText { get { return nullText; } set { nullText = value; OnChanged(); } }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons = new EditorButtonCollection(); }
        public EditorButtonCollection Buttons { get; private set; }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public event CancelEventHandler QueryPopUp;
        public event CancelEventHandler QueryCloseUp;

        internal void RaiseQueryPopUp(CancelEventArgs e) { QueryPopUp?.Invoke(OwnerEdit, e); }
        internal void RaiseQueryCloseUp(CancelEventArgs e) { QueryCloseUp?.Invoke(OwnerEdit, e); }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public RepositoryItemComboBox() { Items = new ComboBoxItemCollection(); }
        public ComboBoxItemCollection Items { get; private set; }
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        private object smallImages;

        public object SmallImages { get { return smallImages; } set { smallImages = value; OnChanged(); } }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemPopupBase
    {
        private object dataSource;
        private string displayMember = "", valueMember = "";
        private Size popupFormMinSize;

        public RepositoryItemLookUpEdit() { Columns = new LookUpColumnInfoCollection(); }

        public LookUpColumnInfoCollection Columns { get; private set; }
        public object DataSource { get { return dataSource; } set { dataSource = value; DataChanged?.Invoke(this, EventArgs.Empty); } }
        public string DisplayMember { get { return displayMember; } set { displayMember = value ?? ""; DataChanged?.Invoke(this, EventArgs.Empty); } }
        public string ValueMember { get { return valueMember; } set { valueMember = value ?? ""; DataChanged?.Invoke(this, EventArgs.Empty); } }
        public bool ShowFooter { get; set; } = true;
        public bool ShowHeader { get; set; } = true;
        public bool ShowLines { get; set; } = true;
        public Size PopupFormMinSize { get { return popupFormMinSize; } set { popupFormMinSize = value; OnChanged(); } }
        internal event EventHandler DataChanged;
        internal event EventHandler BestFitRequested;

        /// <summary>Widens the drop-down list to its longest text.</summary>
        public void BestFit() { BestFitRequested?.Invoke(this, EventArgs.Empty); }

        /// <summary>The value of the first row whose display text is the given text, or null.</summary>
        public object GetKeyValueByDisplayText(string displayText)
        {
            foreach (object row in GetRows())
                if (GetDisplayText(row) == displayText)
                    return GetValue(row);
            return null;
        }

        internal IEnumerable GetRows()
        {
            IListSource source = dataSource as IListSource;
            IEnumerable list = source != null ? source.GetList() : dataSource as IEnumerable;
            return list ?? new object[0];
        }

        internal string GetDisplayText(object row)
        {
            object value = displayMember.Length == 0 ? row : GetField(row, displayMember);
            return value == null || value is DBNull ? "" : value.ToString();
        }

        internal object GetValue(object row)
        {
            return valueMember.Length == 0 ? row : GetField(row, valueMember);
        }

        private static object GetField(object row, string member)
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(row).Find(member, true);
            return pd == null ? null : pd.GetValue(row);
        }
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        private PopupContainerControl popupControl;

        /// <summary>The container shown as popup; assigning it links the container back to this editor.</summary>
        public PopupContainerControl PopupControl
        {
            get { return popupControl; }
            set
            {
                popupControl = value;
                if (value != null)
                {
                    value.PopupContainerProperties = this;
                    value.OwnerEdit = OwnerEdit as PopupContainerEdit;
                }
            }
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private bool isFloatValue = true;
        private decimal minValue, maxValue;

        public RepositoryItemSpinEdit() { Mask.Changed += delegate { OnChanged(); }; }
        public bool IsFloatValue { get { return isFloatValue; } set { isFloatValue = value; OnChanged(); } }
        public decimal MinValue { get { return minValue; } set { minValue = value; OnChanged(); } }
        public decimal MaxValue { get { return maxValue; } set { maxValue = value; OnChanged(); } }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string caption = "Check";
        public string Caption { get { return caption; } set { caption = value; OnChanged(); } }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        private int columns;
        private BorderStyles borderStyle;

        public RepositoryItemRadioGroup()
        {
            Items = new RadioGroupItemCollection();
            Items.Changed += delegate { OnChanged(); };
        }

        public RadioGroupItemCollection Items { get; private set; }
        public int Columns { get { return columns; } set { columns = value; OnChanged(); } }
        public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; OnChanged(); } }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        private BorderStyles borderStyle;
        public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; OnChanged(); } }
        public bool ShowMenu { get; set; }
    }

    /// <summary>
    /// This stub declares no settings beyond the shared ones. The DevExpress hyperlink editor
    /// settings add their own, such as the link colour.
    /// </summary>
    public class RepositoryItemHyperLinkEdit : RepositoryItem { }

    /// <summary>
    /// This stub declares no settings beyond the shared ones. The DevExpress marquee progress bar
    /// settings add their own, such as the animation speed.
    /// </summary>
    public class RepositoryItemMarqueeProgressBar : RepositoryItem { }
}
