/*
 * Supplies Italian text for the DevExpress grid: column and footer menus, the custom filter
 * dialog, print designer and card view captions, filter popup items and the new row prompt. Init
 * sets an instance as GridLocalizer.Active, and grids use these strings from then on.
 * GetLocalizedString returns a fixed string for each listed id. Unlike the editor localizer,
 * unlisted ids fall back to the base GridLocalizer, so they keep the library's default text
 * instead of turning blank.
 */
using DevExpress.Utils.Localization;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraEditors.Controls;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    class InternalGridLocalizer : GridLocalizer
    {
        /// <summary>
        /// Assigning GridLocalizer.Active replaces the previous grid localizer; calling Init again
        /// installs another new instance.
        /// </summary>
        public static void Init() { GridLocalizer.Active = new InternalGridLocalizer(); }
        public override string GetLocalizedString(GridStringId id)
        {

            switch (id)
            {
                // This message stays in English; {0} receives the file name and must be kept.
                case GridStringId.FileIsNotFoundError:
                    return "File {0} is not found"; 
                case GridStringId.ColumnViewExceptionMessage:
                    return "Vuoi correggere il valore?"; 
                case GridStringId.CustomizationCaption:
                    return "Personalizzazione"; 
                case GridStringId.CustomizationColumns:
                    return "Colonne"; 
                case GridStringId.CustomizationBands:
                    return "Bande"; 
                case GridStringId.CustomFilterDialog2FieldCheck:
                    return "Campo"; 
                case GridStringId.MenuColumnGroupBox:
                    return "Barra di Raggruppamento"; 
                case GridStringId.MenuColumnBestFitAllColumns:
                    return "Sistemazione Automatica Colonne"; 
                case GridStringId.GridGroupPanelText:
                    return "Trascinare una colonna per Raggruppare"; 
                // The ampersand gives the dialog buttons access keys: Alt+O for Ok and Alt+A for
                // Annulla.
                case GridStringId.CustomFilterDialogOkButton:
                    return "&Ok"; 
                case GridStringId.CustomFilterDialogCancelButton:
                    return "&Annulla"; 
                case GridStringId.CustomFilterDialogFormCaption:
                    return "Filtro Automatico Personalizzato"; 
                case GridStringId.CustomFilterDialogCaption:
                    return "Mostra righe in cui:"; 
                // E and O are the Italian and/or choices, and their ampersands make Alt+E and
                // Alt+O the shortcuts.
                case GridStringId.CustomFilterDialogRadioAnd:
                    return "&E"; 
                case GridStringId.CustomFilterDialogRadioOr:
                    return "&O"; 
                // "#.##" is a custom numeric format with at most two decimals and no forced
                // digits. For example, 3.456 gives "SOMMA=3.46", 2.5 gives "SOMMA=2.5", and 0
                // gives "SOMMA=" because "#" prints no zero.
                case GridStringId.MenuFooterSumFormat:
                    return "SOMMA={0:#.##}"; 
                case GridStringId.MenuFooterAverageFormat:
                    return "MEDIA={0:#.##}"; 
                // Min and max insert the value with its default formatting, without rounding.
                case GridStringId.MenuFooterMinFormat:
                    return "MIN={0}"; 
                case GridStringId.MenuFooterMaxFormat:
                    return "MAX={0}"; 
                // The count footer shows only the number, with no label.
                case GridStringId.MenuFooterCountFormat:
                    return "{0}"; 
                case GridStringId.PrintDesignerBandHeader:
                    return "Intestazione Banda"; 
                case GridStringId.PrintDesignerGridView:
                    return "Impostazioni di Stampa (Grid View)"; 
                case GridStringId.PrintDesignerCardView:
                    return "Impostazioni di Stampa (Card View)"; 
                case GridStringId.PrintDesignerBandedView:
                    return "Impostazioni di Stampa (Banded View)"; 
                case GridStringId.CardViewNewCard:
                    return "Nuova Card"; 
                case GridStringId.CardViewQuickCustomizationButton:
                    return "Personalizza"; 
                case GridStringId.CardViewQuickCustomizationButtonFilter:
                    return "Filtra"; 
                case GridStringId.CardViewQuickCustomizationButtonSort:
                    return "Ordina:"; 
                // The filter popup items keep their parentheses so they read as commands rather
                // than cell values.
                case GridStringId.PopupFilterAll:
                    return "(Tutto)"; 
                case GridStringId.PopupFilterCustom:
                    return "(Personalizzato)"; 
                case GridStringId.PopupFilterBlanks:
                    return "(Vuoto)"; 
                case GridStringId.PopupFilterNonBlanks:
                    return "(Non vuoto)"; 
                case GridStringId.PrintDesignerDescription:
                    return "Impostazione opzioni di stampa per la visualizzazione corrente"; 
                // The entries are separated by semicolons, and some are empty. Removing or adding
                // any entry, empty ones included, shifts every later entry by one position, so the
                // count and order must stay as they are.
                case GridStringId.GridOutlookIntervals:
                    return "Vecchi;Mese Scorso;Tre Settimane Fa;Due Settimane Fa;Ultima Settimana;;;;;;;;Ieri;Oggi;Domani;;;;;;;;Settimana Prossima;Prossime Due Settimane;Prossime Tre Settimane;Mese Prossimo;Oltre il Mese Prossimo;"; 
                case GridStringId.MenuColumnSortAscending:
                    return "Ordinamento Ascendente"; 
                case GridStringId.MenuColumnSortDescending:
                    return "Ordinamento Discendente"; 
                case GridStringId.MenuColumnGroup:
                    return "Raggruppa per questa colonna"; 
                case GridStringId.MenuColumnUnGroup:
                    return "Separa"; 
                case GridStringId.MenuColumnColumnCustomization:
                    return "Seleziona Colonne"; 
                case GridStringId.MenuColumnBestFit:
                    return "Sistemazione Automatica"; 
                case GridStringId.MenuColumnFilter:
                    return "Abilita Filtro"; 
                case GridStringId.MenuColumnClearFilter:
                    return "Cancella Filtro"; 
                case GridStringId.MenuColumnClearSorting:
                    return "Rimuovi Ordinamento"; 
                case GridStringId.MenuFooterSum:
                    return "Somma"; 
                case GridStringId.MenuFooterMin:
                    return "Min"; 
                case GridStringId.MenuFooterMax:
                    return "Max"; 
                case GridStringId.MenuFooterCount:
                    return "Conta"; 
                case GridStringId.MenuFooterAverage:
                    return "Media"; 
                case GridStringId.MenuFooterNone:
                    return "Nessuno"; 
                case GridStringId.MenuGroupPanelFullExpand:
                    return "Espandi Tutto"; 
                case GridStringId.MenuGroupPanelFullCollapse:
                    return "Comprimi Tutto"; 
                case GridStringId.MenuGroupPanelClearGrouping:
                    return "Cancella Raggruppamento"; 
                // This prompt appears in the new item row of a grid where that row is shown.
                case GridStringId.GridNewRowText:
                    return "Click per aggiungere una nuova riga"; 
                default:
                    // Ids not listed above get the base class's text, so the grid never shows a
                    // blank caption for them.
                    return base.GetLocalizedString(id);
            }
        }
        /// <summary>
        /// Reports the language of these strings; it does not change which strings are returned.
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
