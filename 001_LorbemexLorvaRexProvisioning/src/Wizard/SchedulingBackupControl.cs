/*
 * A wizard page, built on DevExpress WinForms editors, that lets the user ask the server to run
 * automatic backups. The user picks a start hour, a repeat interval in days and a retention period
 * in weeks. The constructor builds the layout and then fills the three combos, which stay disabled
 * until the checkbox is ticked. Callers read the choices through read-only properties and react to
 * the PreviousClick and NextClick events raised by the two buttons. NextPageEnabled reshapes the
 * Next button and the group when the page has no following page.
 */
using System;
using System.Drawing;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Lorbemex.LorvaRex.Provisioning.Properties;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
  public class SchedulingBackupControl : XtraUserControl
  {
    private GroupControl groupControl;
    private SimpleButton buttonPrevious;
    private SimpleButton buttonNext;
    private LabelControl lblText1;
    private LabelControl lblCopie;
    private LabelControl lblOgni;
    private LabelControl labelControl6;
    private LabelControl labelControl8;
    private LabelControl labelControl9;
    private LabelControl lblActive;
    private System.Windows.Forms.ImageList imageListAgentState;
    private LabelControl labelControl1;
    private CheckEdit checkJobBackup;
    private PictureEdit pictureAgentHelpProfilo;
    private ImageComboBoxEdit comboBoxEditTime;
    private ImageComboBoxEdit comboBoxEditDay;
    private LabelControl labelControl2;
    private LabelControl labelControl3;
    private ImageComboBoxEdit comboBoxEditWeek;
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Starts true to match the designer layout, where the Next button is 75 px wide and reads
    /// "&amp;Avanti".
    /// </summary>
    private bool nextPageEnabled = true;

    public SchedulingBackupControl()
    {
      InitializeComponent();
      InitControls();
    }

    public bool NextPageEnabled
    {
      get { return nextPageEnabled; }
      set
      {
        // The setter shifts controls relative to where they are now, so it acts only on a real
        // change; assigning the same value twice would otherwise move them twice.
        if (nextPageEnabled != value)
        {
          if (value)
          {
            groupControl.Location = new System.Drawing.Point(groupControl.Location.X - 15, groupControl.Location.Y);
            buttonNext.Size = new System.Drawing.Size(75, 23);
            buttonNext.Text = @"&Avanti";
          }
          else
          {
            // For example, the Next button goes from x 523 to 483 and widens to 130 px, and the
            // group moves 15 px right.
            groupControl.Location = new System.Drawing.Point(groupControl.Location.X + 15, groupControl.Location.Y);
            buttonNext.Size = new System.Drawing.Size(130, 23);
            buttonNext.Location = new System.Drawing.Point(buttonNext.Location.X - 40, buttonNext.Location.Y);
            buttonNext.Text = @"&Avvia DMT Professional";
            buttonPrevious.Location = new System.Drawing.Point(buttonPrevious.Location.X - 40, buttonPrevious.Location.Y);
          }
        }
        nextPageEnabled = value;
      }
    }

    /// <summary>
    /// Must run after InitializeComponent, because it fills controls that method creates.
    /// </summary>
    private void InitControls()
    {
      lblText1.Text = Resources.WizardSchedulingBackupText1;

      // Disabled to match the unticked checkbox; checkJobBackup_CheckedChanged enables and
      // disables all three together.
      comboBoxEditTime.Enabled = false;
      comboBoxEditDay.Enabled = false;
      comboBoxEditWeek.Enabled = false;

      // Insertion order fixes the indices: 0 stopped, 1 started, 2 unknown. The designer gives
      // lblActive ImageIndex 1.
      imageListAgentState.Images.Add(Resources.sqlagent_stopped);
      imageListAgentState.Images.Add(Resources.sqlagent_started);
      imageListAgentState.Images.Add(Resources.sqlagent_unknow);

      // Each value is a DateTime in year 1, January 1, where only the hour matters. An image index
      // of -1 shows no image.
      comboBoxEditTime.Properties.Items.AddRange(new[]
      {
        new ImageComboBoxItem("0:00", new DateTime(), -1),
        new ImageComboBoxItem("1:00", new DateTime(1, 1, 1, 1, 0, 0), -1),
        new ImageComboBoxItem("2:00", new DateTime(1, 1, 1, 2, 0, 0), -1),
        new ImageComboBoxItem("3:00", new DateTime(1, 1, 1, 3, 0, 0), -1),
        new ImageComboBoxItem("4:00", new DateTime(1, 1, 1, 4, 0, 0), -1),
        new ImageComboBoxItem("5:00", new DateTime(1, 1, 1, 5, 0, 0), -1),
        new ImageComboBoxItem("6:00", new DateTime(1, 1, 1, 6, 0, 0), -1),
        new ImageComboBoxItem("7:00", new DateTime(1, 1, 1, 7, 0, 0), -1),
        new ImageComboBoxItem("8:00", new DateTime(1, 1, 1, 8, 0, 0), -1),
        new ImageComboBoxItem("9:00", new DateTime(1, 1, 1, 9, 0, 0), -1),
        new ImageComboBoxItem("10:00", new DateTime(1, 1, 1, 10, 0, 0), -1), 
        new ImageComboBoxItem("11:00", new DateTime(1, 1, 1, 11, 0, 0), -1), 
        new ImageComboBoxItem("12:00", new DateTime(1, 1, 1, 12, 0, 0), -1), 
        new ImageComboBoxItem("13:00", new DateTime(1, 1, 1, 13, 0, 0), -1), 
        new ImageComboBoxItem("14:00", new DateTime(1, 1, 1, 14, 0, 0), -1), 
        new ImageComboBoxItem("15:00", new DateTime(1, 1, 1, 15, 0, 0), -1), 
        new ImageComboBoxItem("16:00", new DateTime(1, 1, 1, 16, 0, 0), -1), 
        new ImageComboBoxItem("17:00", new DateTime(1, 1, 1, 17, 0, 0), -1), 
        new ImageComboBoxItem("18:00", new DateTime(1, 1, 1, 18, 0, 0), -1),
        new ImageComboBoxItem("19:00", new DateTime(1, 1, 1, 19, 0, 0), -1), 
        new ImageComboBoxItem("20:00", new DateTime(1, 1, 1, 20, 0, 0), -1), 
        new ImageComboBoxItem("21:00", new DateTime(1, 1, 1, 21, 0, 0), -1), 
        new ImageComboBoxItem("22:00", new DateTime(1, 1, 1, 22, 0, 0), -1), 
        new ImageComboBoxItem("23:00", new DateTime(1, 1, 1, 23, 0, 0), -1)
      });
      // Preselects the current hour. For example, at 14:37 the value is year 1, January 1, 14:00,
      // which equals the value of the "14:00" item.
      comboBoxEditTime.EditValue = new DateTime(1, 1, 1, DateTime.Now.Hour, 0, 0);

      comboBoxEditDay.Properties.Items.AddRange(new[]
      {
        new ImageComboBoxItem("1", 1, -1),
        new ImageComboBoxItem("2", 2, -1),
        new ImageComboBoxItem("3", 3, -1),
        new ImageComboBoxItem("4", 4, -1),
        new ImageComboBoxItem("5", 5, -1),
        new ImageComboBoxItem("6", 6, -1),
        new ImageComboBoxItem("7", 7, -1)
      });
      // Default repeat interval is 7 days; values are boxed ints, which DaysNumber unboxes.
      comboBoxEditDay.EditValue = 7;

      comboBoxEditWeek.Properties.Items.AddRange(new[]
      {
        new ImageComboBoxItem("1", 1, -1),
        new ImageComboBoxItem("2", 2, -1),
        new ImageComboBoxItem("3", 3, -1),
        new ImageComboBoxItem("4", 4, -1),
        new ImageComboBoxItem("5", 5, -1),
        new ImageComboBoxItem("6", 6, -1),
        new ImageComboBoxItem("7", 7, -1),
        new ImageComboBoxItem("8", 8, -1),
        new ImageComboBoxItem("9", 9, -1),
        new ImageComboBoxItem("10", 10, -1),
        new ImageComboBoxItem("11", 11, -1),
        new ImageComboBoxItem("12", 12, -1)
      });
      // Default retention is 2 weeks, from the range 1 to 12.
      comboBoxEditWeek.EditValue = 2;

    }

    protected virtual void OnNextClick(EventArgs args)
    {
      // Copying the delegate first means a handler removed between the null check and the call
      // cannot cause a null invocation.
      var temp = NextClick;
      if (temp != null)
        temp(this, args);
    }

    protected virtual void OnPreviousClick(EventArgs args)
    {
      var temp = PreviousClick;
      if (temp != null)
        temp(this, args);
    }

    #region GUI Events

    private void checkJobBackup_CheckedChanged(object sender, EventArgs e)
    {
      comboBoxEditDay.Enabled = checkJobBackup.Checked;
      comboBoxEditTime.Enabled = checkJobBackup.Checked;
      comboBoxEditWeek.Enabled = checkJobBackup.Checked;
    }

    private void buttonPrevious_Click(object sender, EventArgs e)
    {
      OnPreviousClick(EventArgs.Empty);
    }

    private void buttonNext_Click(object sender, EventArgs e)
    {
      OnNextClick(EventArgs.Empty);
    }

    /// <summary>
    /// When the control becomes enabled, it reuses the parent form's tooltip controller for the
    /// help icon. This requires the control to be hosted in a WizardDialog; any other parent makes
    /// the cast throw.
    /// </summary>
    private void SchedulingBackupControl_EnabledChanged(object sender, EventArgs e)
    {
      if (Enabled)
        pictureAgentHelpProfilo.ToolTipController = ((WizardDialog)ParentForm).ToolTipController;
    }

    #endregion

    #region Wizard Presenter Properties and Events

    public event EventHandler PreviousClick;
    public event EventHandler NextClick;

    public int DaysNumber
    {
      // The direct cast works because every item value is an int. A null or other-typed EditValue
      // would throw.
      get { return (int)comboBoxEditDay.EditValue; }
    }

    public DateTime Time
    {
      // Only the hour component carries meaning; the date part is always year 1, January 1.
      get { return (DateTime)comboBoxEditTime.EditValue; }
    }

    public bool SchedulingBackup
    {
      // The combo values stay readable when this is false, so callers should check it before using
      // them.
      get { return checkJobBackup.Checked; }
    }

    public int WeeksNumber
    {
      get { return (int) comboBoxEditWeek.EditValue; }
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Disposing the container also releases imageListAgentState, which was created with it as
    /// owner.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer code: the BeginInit and SuspendLayout calls are paired with EndInit and
    /// ResumeLayout at the end. The handlers for CheckedChanged, the button clicks and
    /// EnabledChanged are wired here.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      var superToolTip1 = new DevExpress.Utils.SuperToolTip();
      var toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
      var toolTipItem1 = new DevExpress.Utils.ToolTipItem();
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(SchedulingBackupControl));
      groupControl = new GroupControl();
      labelControl3 = new LabelControl();
      comboBoxEditWeek = new ImageComboBoxEdit();
      labelControl2 = new LabelControl();
      comboBoxEditDay = new ImageComboBoxEdit();
      comboBoxEditTime = new ImageComboBoxEdit();
      pictureAgentHelpProfilo = new PictureEdit();
      checkJobBackup = new CheckEdit();
      labelControl1 = new LabelControl();
      lblActive = new LabelControl();
      imageListAgentState = new System.Windows.Forms.ImageList(components);
      labelControl9 = new LabelControl();
      labelControl8 = new LabelControl();
      lblOgni = new LabelControl();
      labelControl6 = new LabelControl();
      lblCopie = new LabelControl();
      buttonPrevious = new SimpleButton();
      buttonNext = new SimpleButton();
      lblText1 = new LabelControl();
      ((System.ComponentModel.ISupportInitialize)groupControl).BeginInit();
      groupControl.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)comboBoxEditWeek.Properties).BeginInit();
      ((System.ComponentModel.ISupportInitialize)comboBoxEditDay.Properties).BeginInit();
      ((System.ComponentModel.ISupportInitialize)comboBoxEditTime.Properties).BeginInit();
      ((System.ComponentModel.ISupportInitialize)pictureAgentHelpProfilo.Properties).BeginInit();
      ((System.ComponentModel.ISupportInitialize)checkJobBackup.Properties).BeginInit();
      SuspendLayout();
      // 
      // groupControl
      // 
      groupControl.Controls.Add(labelControl3);
      groupControl.Controls.Add(comboBoxEditWeek);
      groupControl.Controls.Add(labelControl2);
      groupControl.Controls.Add(comboBoxEditDay);
      groupControl.Controls.Add(comboBoxEditTime);
      groupControl.Controls.Add(pictureAgentHelpProfilo);
      groupControl.Controls.Add(checkJobBackup);
      groupControl.Controls.Add(labelControl1);
      groupControl.Controls.Add(lblActive);
      groupControl.Controls.Add(labelControl9);
      groupControl.Controls.Add(labelControl8);
      groupControl.Controls.Add(lblOgni);
      groupControl.Controls.Add(labelControl6);
      groupControl.Controls.Add(lblCopie);
      groupControl.Location = new System.Drawing.Point(277, 180);
      groupControl.Name = "groupControl";
      groupControl.Size = new System.Drawing.Size(321, 205);
      groupControl.TabIndex = 0;
      groupControl.Text = "Richiesta copie automatiche";
      // 
      // labelControl3
      // 
      labelControl3.Location = new System.Drawing.Point(228, 178);
      labelControl3.Name = "labelControl3";
      labelControl3.Size = new System.Drawing.Size(51, 13);
      labelControl3.TabIndex = 43;
      labelControl3.Text = "settimane.";
      // 
      // comboBoxEditWeek
      // 
      comboBoxEditWeek.Location = new System.Drawing.Point(180, 175);
      comboBoxEditWeek.Name = "comboBoxEditWeek";
      comboBoxEditWeek.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
      comboBoxEditWeek.Properties.LookAndFeel.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.False;
      comboBoxEditWeek.Size = new System.Drawing.Size(42, 20);
      comboBoxEditWeek.TabIndex = 42;
      // 
      // labelControl2
      // 
      labelControl2.Location = new System.Drawing.Point(39, 178);
      labelControl2.Name = "labelControl2";
      labelControl2.Size = new System.Drawing.Size(135, 13);
      labelControl2.TabIndex = 41;
      labelControl2.Text = "Elimina i backup più vecchi di";
      // 
      // comboBoxEditDay
      // 
      comboBoxEditDay.Location = new System.Drawing.Point(161, 133);
      comboBoxEditDay.Name = "comboBoxEditDay";
      comboBoxEditDay.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
      comboBoxEditDay.Properties.LookAndFeel.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.False;
      comboBoxEditDay.Size = new System.Drawing.Size(42, 20);
      comboBoxEditDay.TabIndex = 40;
      // 
      // comboBoxEditTime
      // 
      comboBoxEditTime.Location = new System.Drawing.Point(61, 133);
      comboBoxEditTime.Name = "comboBoxEditTime";
      comboBoxEditTime.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
      comboBoxEditTime.Properties.LookAndFeel.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.False;
      comboBoxEditTime.Size = new System.Drawing.Size(70, 20);
      comboBoxEditTime.TabIndex = 39;
      // 
      // pictureAgentHelpProfilo
      // 
      pictureAgentHelpProfilo.EditValue = Resources.help16;
      pictureAgentHelpProfilo.Location = new System.Drawing.Point(268, 48);
      pictureAgentHelpProfilo.Name = "pictureAgentHelpProfilo";
      pictureAgentHelpProfilo.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
      pictureAgentHelpProfilo.Properties.Appearance.Options.UseBackColor = true;
      pictureAgentHelpProfilo.Properties.BorderStyle = BorderStyles.NoBorder;
      pictureAgentHelpProfilo.Properties.LookAndFeel.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.False;
      pictureAgentHelpProfilo.Properties.ReadOnly = true;
      pictureAgentHelpProfilo.Properties.ShowMenu = false;
      pictureAgentHelpProfilo.Size = new System.Drawing.Size(16, 16);
      toolTipTitleItem1.Text = "Servizio SQL Agent";
      toolTipItem1.LeftIndent = 6;
      toolTipItem1.Text = resources.GetString("toolTipItem1.Text");
      superToolTip1.Items.Add(toolTipTitleItem1);
      superToolTip1.Items.Add(toolTipItem1);
      pictureAgentHelpProfilo.SuperTip = superToolTip1;
      pictureAgentHelpProfilo.TabIndex = 36;
      // 
      // checkJobBackup
      // 
      checkJobBackup.Location = new System.Drawing.Point(19, 109);
      checkJobBackup.Name = "checkJobBackup";
      checkJobBackup.Properties.Caption = "Chiedi al server di fare automaticamente le copie ";
      checkJobBackup.Properties.LookAndFeel.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.False;
      checkJobBackup.Size = new System.Drawing.Size(260, 19);
      checkJobBackup.TabIndex = 0;
      checkJobBackup.CheckedChanged += checkJobBackup_CheckedChanged;
      // 
      // labelControl1
      // 
      labelControl1.Location = new System.Drawing.Point(208, 136);
      labelControl1.Name = "labelControl1";
      labelControl1.Size = new System.Drawing.Size(26, 13);
      labelControl1.TabIndex = 35;
      labelControl1.Text = "giorni";
      // 
      // lblActive
      // 
      lblActive.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      lblActive.Appearance.ImageIndex = 1;
      lblActive.Appearance.ImageList = imageListAgentState;
      lblActive.AutoSizeMode = LabelAutoSizeMode.None;
      lblActive.ImageAlignToText = ImageAlignToText.LeftBottom;
      lblActive.Location = new System.Drawing.Point(203, 69);
      lblActive.Name = "lblActive";
      lblActive.Size = new System.Drawing.Size(98, 13);
      lblActive.TabIndex = 34;
      lblActive.Text = "Attivo";
      // 
      // imageListAgentState
      // 
      imageListAgentState.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      imageListAgentState.ImageSize = new System.Drawing.Size(16, 16);
      imageListAgentState.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // labelControl9
      // 
      labelControl9.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      labelControl9.AutoSizeMode = LabelAutoSizeMode.Vertical;
      labelControl9.Location = new System.Drawing.Point(21, 69);
      labelControl9.Name = "labelControl9";
      labelControl9.Size = new System.Drawing.Size(190, 20);
      labelControl9.TabIndex = 33;
      labelControl9.Text = "Stato del servizio in questo momento: ";
      // 
      // labelControl8
      // 
      labelControl8.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      labelControl8.AutoSizeMode = LabelAutoSizeMode.Vertical;
      labelControl8.Location = new System.Drawing.Point(21, 27);
      labelControl8.Name = "labelControl8";
      labelControl8.Size = new System.Drawing.Size(277, 43);
      labelControl8.TabIndex = 32;
      labelControl8.Text = "Affinchè le copie possano essere compiute in automatico nel server deve essere attivo il servizio SQLAgent.";
      // 
      // lblOgni
      // 
      lblOgni.AutoSizeMode = LabelAutoSizeMode.None;
      lblOgni.Location = new System.Drawing.Point(135, 136);
      lblOgni.Name = "lblOgni";
      lblOgni.Size = new System.Drawing.Size(20, 13);
      lblOgni.TabIndex = 30;
      lblOgni.Text = "ogni";
      // 
      // labelControl6
      // 
      labelControl6.Location = new System.Drawing.Point(39, 159);
      labelControl6.Name = "labelControl6";
      labelControl6.Size = new System.Drawing.Size(83, 13);
      labelControl6.TabIndex = 29;
      labelControl6.Text = "a partire da oggi.";
      // 
      // lblCopie
      // 
      lblCopie.Location = new System.Drawing.Point(39, 136);
      lblCopie.Name = "lblCopie";
      lblCopie.Size = new System.Drawing.Size(16, 13);
      lblCopie.TabIndex = 27;
      lblCopie.Text = "alle";
      // 
      // buttonPrevious
      // 
      buttonPrevious.Location = new System.Drawing.Point(442, 431);
      buttonPrevious.Name = "buttonPrevious";
      buttonPrevious.Size = new System.Drawing.Size(75, 23);
      buttonPrevious.TabIndex = 5;
      buttonPrevious.Text = "&Indietro";
      buttonPrevious.Click += buttonPrevious_Click;
      // 
      // buttonNext
      // 
      buttonNext.Location = new System.Drawing.Point(523, 431);
      buttonNext.Name = "buttonNext";
      buttonNext.Size = new System.Drawing.Size(75, 23);
      buttonNext.TabIndex = 4;
      buttonNext.Text = "&Avanti";
      buttonNext.Click += buttonNext_Click;
      // 
      // lblText1
      // 
      lblText1.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
      lblText1.AutoSizeMode = LabelAutoSizeMode.None;
      lblText1.Location = new System.Drawing.Point(9, 206);
      lblText1.Name = "lblText1";
      lblText1.Size = new System.Drawing.Size(205, 13);
      lblText1.TabIndex = 3;
      lblText1.Text = "Testo";
      // 
      // SchedulingBackupControl
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      BackgroundImage = Resources.SchedulingBackupPage;
      Controls.Add(lblText1);
      Controls.Add(buttonNext);
      Controls.Add(buttonPrevious);
      Controls.Add(groupControl);
      Name = "SchedulingBackupControl";
      Size = new System.Drawing.Size(640, 480);
      EnabledChanged += SchedulingBackupControl_EnabledChanged;
      ((System.ComponentModel.ISupportInitialize)groupControl).EndInit();
      groupControl.ResumeLayout(false);
      groupControl.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)comboBoxEditWeek.Properties).EndInit();
      ((System.ComponentModel.ISupportInitialize)comboBoxEditDay.Properties).EndInit();
      ((System.ComponentModel.ISupportInitialize)comboBoxEditTime.Properties).EndInit();
      ((System.ComponentModel.ISupportInitialize)pictureAgentHelpProfilo.Properties).EndInit();
      ((System.ComponentModel.ISupportInitialize)checkJobBackup.Properties).EndInit();
      ResumeLayout(false);
    }

    #endregion
  }
}
