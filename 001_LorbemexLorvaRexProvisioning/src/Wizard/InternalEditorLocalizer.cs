/*
 * Supplies Italian text for the DevExpress editor controls: dialog buttons, check states, picture
 * and text edit menus, navigator hints, calculator, date and colour popups. Init installs an
 * instance as the active StringId localizer, replacing any localizer that was active before, so it
 * must run for these strings to be used. GetLocalizedString maps each listed id to a fixed string.
 * Any id that is not listed returns an empty string rather than the library's own text, and
 * Language reports Italian.
 */
using DevExpress.Utils.Localization;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraEditors.Controls;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    class InternalEditorLocalizer : DevExpress.XtraEditors.Controls.EditResLocalizer
    {
        /// <summary>
        /// This is a static entry point, so callers need no instance; every call installs a new
        /// localizer object.
        /// </summary>
        public static void Init() { XtraLocalizer<StringId>.Active = new InternalEditorLocalizer(); }
        public override string GetLocalizedString(StringId id)
        {

            switch (id)
            {
                // The ampersand marks the next letter as the keyboard access key, so Alt+A
                // triggers Annulla; a literal ampersand would need to be doubled.
                case StringId.Cancel:
                    return "&Annulla"; 
                case StringId.OK:
                    return "&OK"; 
                case StringId.CaptionError:
                    return "Errore"; 
                case StringId.InvalidValueText:
                    return "Valore non valido"; 
                case StringId.CheckChecked:
                    return "Selezionato"; 
                case StringId.CheckUnchecked:
                    return "Deselezionato"; 
                case StringId.CheckIndeterminate:
                    return "Indeterminato"; 
                case StringId.PictureEditMenuCut:
                    return "Taglia"; 
                case StringId.PictureEditMenuCopy:
                    return "Copia"; 
                case StringId.PictureEditMenuPaste:
                    return "Incolla"; 
                case StringId.PictureEditMenuDelete:
                    return "Cancella"; 
                case StringId.PictureEditMenuLoad:
                    return "Carica"; 
                case StringId.PictureEditMenuSave:
                    return "Salva"; 
                case StringId.PictureEditOpenFileFilter:
                    // File dialog filter text alternates description and pattern, separated by
                    // "|", and a semicolon lists several extensions in one pattern. PNG and TIF
                    // appear only inside the combined picture entry, not as entries of their own.
                    return "Bitmap Files (*.bmp)|*.bmp|Graphics Interchange Format (*.gif)|*.gif|JPEG File Interchange Format (*.jpg;*.jpeg)|*.jpg;*.jpeg|Icon Files (*.ico)|*.ico|All Picture Files |*.bmp;*.gif;*.jpg;*.jpeg;*.ico;*.png;*.tif|All Files |*.*"; 
                case StringId.PictureEditSaveFileFilter:
                    // The save dialog offers only these three formats, each with a single
                    // extension.
                    return "Bitmap Files (*.bmp)|*.bmp|Graphics Interchange Format (*.gif)|*.gif|JPEG File Interchange Format (*.jpg)|*.jpg"; 
                case StringId.PictureEditOpenFileTitle:
                    return "Apri"; 
                case StringId.PictureEditSaveFileTitle:
                    return "Salva come"; 
                case StringId.PictureEditOpenFileError:
                    return "Formato immagine errato"; 
                case StringId.PictureEditOpenFileErrorCaption:
                    return "Errore di apertura"; 
                case StringId.UnknownPictureFormat:
                    return "Formato immagine sconosciuto"; 
                case StringId.DataEmpty:
                    return "Dato vuoto"; 
                case StringId.LookUpInvalidEditValueType:
                    return "Tipo di valore inserito non è valido."; 
                case StringId.MaskBoxValidateError:
                    // The string contains a tab escape (\t) and is returned exactly as written, so
                    // any layout change has to be made in this literal.
                    return "Il valore inserito non  completo. Vuoi correggerlo?\tSi - torna all'editor e correggi il dato.No - lascia il dato invariato.Annulla - torna al valore precedente."; 
                case StringId.LookUpEditValueIsNull:
                    return "[Valore inserito nullo]"; 
                case StringId.NavigatorTextStringFormat:
                    // {0} and {1} are composite-format placeholders filled by the navigator, as in
                    // "Record 3 di 10"; both must stay in the string.
                    return "Record {0} di {1}"; 
                case StringId.NavigatorFirstButtonHint:
                    return "Primo"; 
                case StringId.NavigatorPreviousButtonHint:
                    return "Precedente"; 
                case StringId.NavigatorPreviousPageButtonHint:
                    return "Pagina Precedente"; 
                case StringId.NavigatorNextButtonHint:
                    return "Successivo"; 
                case StringId.NavigatorNextPageButtonHint:
                    return "Pagina Successiva"; 
                case StringId.NavigatorLastButtonHint:
                    return "Ultimo"; 
                case StringId.NavigatorAppendButtonHint:
                    return "Aggiungi"; 
                case StringId.NavigatorRemoveButtonHint:
                    // This is the same text as the picture menu delete item; each id is matched
                    // separately, so changing one does not change the other.
                    return "Cancella"; 
                case StringId.NavigatorEditButtonHint:
                    return "Digita"; 
                case StringId.NavigatorEndEditButtonHint:
                    return "Fine digitazione"; 
                case StringId.NavigatorCancelEditButtonHint:
                    return "Annulla digitazione"; 

                case StringId.CalcError:
                    return "Errore di Calcolo";
                // Calculator button captions stay as short symbols because they are drawn on small
                // buttons; only the Back and error texts are translated.
                case StringId.CalcButtonSqrt:
                    return "sqrt";
                case StringId.CalcButtonMC:
                    return "MC";
                case StringId.CalcButtonMR:
                    return "MR";
                case StringId.CalcButtonMS:
                    return "MS";
                case StringId.CalcButtonMx:
                    return "M+";
                case StringId.CalcButtonBack:
                    return "Indietro";   
                case StringId.CalcButtonC:
                    return "C";   
                case StringId.CalcButtonCE:
                    return "CE";   

                // Each case ends in a return, so the switch never falls through between groups.
                case StringId.NotValidArrayLength:
                    return "Lunghezza stringa non valida.";

                case StringId.ImagePopupPicture:
                    return "(Immagine)";
                case StringId.ImagePopupEmpty:
                    return "(Vuoto)";

                // The date popup buttons get their own ids, separate from the dialog buttons
                // above.
                case StringId.DateEditToday:
                    return "Oggi";
                case StringId.DateEditClear:
                    return "Pulisci";

                case StringId.ColorTabCustom:
                    return "Personalizza";
                case StringId.ColorTabWeb:
                    return "Web";
                case StringId.ColorTabSystem:
                    return "Sistema";

                // The text editor context menu reuses the same words as the picture menu, but
                // under separate ids.
                case StringId.TextEditMenuUndo:
                    return "Annulla";
                case StringId.TextEditMenuCut:
                    return "Taglia";
                case StringId.TextEditMenuCopy:
                    return "Copia";
                case StringId.TextEditMenuPaste:
                    return "Incolla";
                case StringId.TextEditMenuDelete:
                    return "Cancella";
                case StringId.TextEditMenuSelectAll:
                    return "Seleziona tutto";
                // An unlisted id shows as blank text; to keep the library wording for an id, add a
                // case for it or call the base method here.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reports the language of the strings above; it does not change which strings are
        /// returned.
        /// </summary>
        public override string Language
        {
            get
            {
                return "Italian";
            }
        }
    }
}
