// Stands in for the DevExpress editor and grid localizers (DevExpress.XtraEditors.Controls.EditResLocalizer,
// DevExpress.XtraGrid.Localization.GridLocalizer) and their string ids.
using DevExpress.Utils.Localization;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Only part of the DevExpress editor string ids is declared here; the library's StringId enum
    /// has many more members.
    /// </summary>
    public enum StringId
    {
        Cancel, OK, CaptionError, InvalidValueText, CheckChecked, CheckUnchecked, CheckIndeterminate,
        PictureEditMenuCut, PictureEditMenuCopy, PictureEditMenuPaste, PictureEditMenuDelete,
        PictureEditMenuLoad, PictureEditMenuSave, PictureEditOpenFileFilter, PictureEditSaveFileFilter,
        PictureEditOpenFileTitle, PictureEditSaveFileTitle, PictureEditOpenFileError,
        PictureEditOpenFileErrorCaption, UnknownPictureFormat, DataEmpty, LookUpInvalidEditValueType,
        MaskBoxValidateError, LookUpEditValueIsNull, NavigatorTextStringFormat, NavigatorFirstButtonHint,
        NavigatorPreviousButtonHint, NavigatorPreviousPageButtonHint, NavigatorNextButtonHint,
        NavigatorNextPageButtonHint, NavigatorLastButtonHint, NavigatorAppendButtonHint,
        NavigatorRemoveButtonHint, NavigatorEditButtonHint, NavigatorEndEditButtonHint,
        NavigatorCancelEditButtonHint, CalcError, CalcButtonSqrt, CalcButtonMC, CalcButtonMR, CalcButtonMS,
        CalcButtonMx, CalcButtonBack, CalcButtonC, CalcButtonCE, NotValidArrayLength, ImagePopupPicture,
        ImagePopupEmpty, DateEditToday, DateEditClear, ColorTabCustom, ColorTabWeb, ColorTabSystem,
        TextEditMenuUndo, TextEditMenuCut, TextEditMenuCopy, TextEditMenuPaste, TextEditMenuDelete,
        TextEditMenuSelectAll
    }

    /// <summary>Editor strings; Active is shared with XtraLocalizer&lt;StringId&gt;.</summary>
    public class EditResLocalizer : XtraLocalizer<StringId>
    {
        public override string GetLocalizedString(StringId id)
        {
            switch (id)
            {
                case StringId.InvalidValueText: return "Invalid Value";
                case StringId.TextEditMenuUndo: return "&Undo";
                case StringId.TextEditMenuCut: return "Cu&t";
                case StringId.TextEditMenuCopy: return "&Copy";
                case StringId.TextEditMenuPaste: return "&Paste";
                case StringId.TextEditMenuDelete: return "&Delete";
                case StringId.TextEditMenuSelectAll: return "Select &All";
                default: return base.GetLocalizedString(id);
            }
        }
    }

    internal static class Texts
    {
        internal static string Get(StringId id)
        {
            return XtraLocalizer<StringId>.Active.GetLocalizedString(id);
        }
    }
}

namespace DevExpress.XtraGrid.Localization
{
    /// <summary>
    /// Only part of the DevExpress grid string ids is declared here; the library's GridStringId
    /// enum has many more members.
    /// </summary>
    public enum GridStringId
    {
        FileIsNotFoundError, ColumnViewExceptionMessage, CustomizationCaption, CustomizationColumns,
        CustomizationBands, CustomFilterDialog2FieldCheck, MenuColumnGroupBox, MenuColumnBestFitAllColumns,
        GridGroupPanelText, CustomFilterDialogOkButton, CustomFilterDialogCancelButton,
        CustomFilterDialogFormCaption, CustomFilterDialogCaption, CustomFilterDialogRadioAnd,
        CustomFilterDialogRadioOr, MenuFooterSumFormat, MenuFooterAverageFormat, MenuFooterMinFormat,
        MenuFooterMaxFormat, MenuFooterCountFormat, PrintDesignerBandHeader, PrintDesignerGridView,
        PrintDesignerCardView, PrintDesignerBandedView, CardViewNewCard, CardViewQuickCustomizationButton,
        CardViewQuickCustomizationButtonFilter, CardViewQuickCustomizationButtonSort, PopupFilterAll,
        PopupFilterCustom, PopupFilterBlanks, PopupFilterNonBlanks, PrintDesignerDescription,
        GridOutlookIntervals, MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnGroup,
        MenuColumnUnGroup, MenuColumnColumnCustomization, MenuColumnBestFit, MenuColumnFilter,
        MenuColumnClearFilter, MenuColumnClearSorting, MenuFooterSum, MenuFooterMin, MenuFooterMax,
        MenuFooterCount, MenuFooterAverage, MenuFooterNone, MenuGroupPanelFullExpand,
        MenuGroupPanelFullCollapse, MenuGroupPanelClearGrouping, GridNewRowText
    }

    /// <summary>Grid strings; Active is shared with XtraLocalizer&lt;GridStringId&gt;.</summary>
    public class GridLocalizer : XtraLocalizer<GridStringId>
    {
        public override string GetLocalizedString(GridStringId id)
        {
            switch (id)
            {
                case GridStringId.MenuColumnSortAscending: return "Sort Ascending";
                case GridStringId.MenuColumnSortDescending: return "Sort Descending";
                case GridStringId.MenuColumnClearSorting: return "Clear Sorting";
                case GridStringId.MenuColumnClearFilter: return "Clear Filter";
                default: return base.GetLocalizedString(id);
            }
        }
    }
}
