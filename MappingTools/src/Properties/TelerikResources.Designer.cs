namespace MappingTools.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TelerikResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TelerikResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MappingTools.Properties.TelerikResources", typeof(TelerikResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Docking_ActiveDocuments {
            get {
                return ResourceManager.GetString("Docking_ActiveDocuments", resourceCulture);
            }
        }
        
        public static string Docking_ActivePanes {
            get {
                return ResourceManager.GetString("Docking_ActivePanes", resourceCulture);
            }
        }
        
        public static string Docking_HideActivePane {
            get {
                return ResourceManager.GetString("Docking_HideActivePane", resourceCulture);
            }
        }
        
        public static string Docking_PreviewHeader {
            get {
                return ResourceManager.GetString("Docking_PreviewHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_Back {
            get {
                return ResourceManager.GetString("FileDialogs_Back", resourceCulture);
            }
        }
        
        public static string FileDialogs_Cancel {
            get {
                return ResourceManager.GetString("FileDialogs_Cancel", resourceCulture);
            }
        }
        
        public static string FileDialogs_CheckThePath {
            get {
                return ResourceManager.GetString("FileDialogs_CheckThePath", resourceCulture);
            }
        }
        
        public static string FileDialogs_ConfirmSave {
            get {
                return ResourceManager.GetString("FileDialogs_ConfirmSave", resourceCulture);
            }
        }
        
        public static string FileDialogs_Copy {
            get {
                return ResourceManager.GetString("FileDialogs_Copy", resourceCulture);
            }
        }
        
        public static string FileDialogs_CopyTo {
            get {
                return ResourceManager.GetString("FileDialogs_CopyTo", resourceCulture);
            }
        }
        
        public static string FileDialogs_Cut {
            get {
                return ResourceManager.GetString("FileDialogs_Cut", resourceCulture);
            }
        }
        
        public static string FileDialogs_DateCreatedHeader {
            get {
                return ResourceManager.GetString("FileDialogs_DateCreatedHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_DateHeader {
            get {
                return ResourceManager.GetString("FileDialogs_DateHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_Delete {
            get {
                return ResourceManager.GetString("FileDialogs_Delete", resourceCulture);
            }
        }
        
        public static string FileDialogs_Details {
            get {
                return ResourceManager.GetString("FileDialogs_Details", resourceCulture);
            }
        }
        
        public static string FileDialogs_Edit {
            get {
                return ResourceManager.GetString("FileDialogs_Edit", resourceCulture);
            }
        }
        
        public static string FileDialogs_ExtraLargeIcons {
            get {
                return ResourceManager.GetString("FileDialogs_ExtraLargeIcons", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileExists {
            get {
                return ResourceManager.GetString("FileDialogs_FileExists", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileFolderType {
            get {
                return ResourceManager.GetString("FileDialogs_FileFolderType", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileName {
            get {
                return ResourceManager.GetString("FileDialogs_FileName", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileNameWrongCharacters {
            get {
                return ResourceManager.GetString("FileDialogs_FileNameWrongCharacters", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileSizes_B {
            get {
                return ResourceManager.GetString("FileDialogs_FileSizes_B", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileSizes_GB {
            get {
                return ResourceManager.GetString("FileDialogs_FileSizes_GB", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileSizes_KB {
            get {
                return ResourceManager.GetString("FileDialogs_FileSizes_KB", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileSizes_MB {
            get {
                return ResourceManager.GetString("FileDialogs_FileSizes_MB", resourceCulture);
            }
        }
        
        public static string FileDialogs_FileSizes_TB {
            get {
                return ResourceManager.GetString("FileDialogs_FileSizes_TB", resourceCulture);
            }
        }
        
        public static string FileDialogs_Folder {
            get {
                return ResourceManager.GetString("FileDialogs_Folder", resourceCulture);
            }
        }
        
        public static string FileDialogs_Forward {
            get {
                return ResourceManager.GetString("FileDialogs_Forward", resourceCulture);
            }
        }
        
        public static string FileDialogs_InvalidExtensionConfirmation {
            get {
                return ResourceManager.GetString("FileDialogs_InvalidExtensionConfirmation", resourceCulture);
            }
        }
        
        public static string FileDialogs_InvalidFileName {
            get {
                return ResourceManager.GetString("FileDialogs_InvalidFileName", resourceCulture);
            }
        }
        
        public static string FileDialogs_InvalidOrMissingExtension {
            get {
                return ResourceManager.GetString("FileDialogs_InvalidOrMissingExtension", resourceCulture);
            }
        }
        
        public static string FileDialogs_InvalidPath {
            get {
                return ResourceManager.GetString("FileDialogs_InvalidPath", resourceCulture);
            }
        }
        
        public static string FileDialogs_LargeIcons {
            get {
                return ResourceManager.GetString("FileDialogs_LargeIcons", resourceCulture);
            }
        }
        
        public static string FileDialogs_List {
            get {
                return ResourceManager.GetString("FileDialogs_List", resourceCulture);
            }
        }
        
        public static string FileDialogs_MediumIcons {
            get {
                return ResourceManager.GetString("FileDialogs_MediumIcons", resourceCulture);
            }
        }
        
        public static string FileDialogs_MoveTo {
            get {
                return ResourceManager.GetString("FileDialogs_MoveTo", resourceCulture);
            }
        }
        
        public static string FileDialogs_NameHeader {
            get {
                return ResourceManager.GetString("FileDialogs_NameHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_NewFolder {
            get {
                return ResourceManager.GetString("FileDialogs_NewFolder", resourceCulture);
            }
        }
        
        public static string FileDialogs_No {
            get {
                return ResourceManager.GetString("FileDialogs_No", resourceCulture);
            }
        }
        
        public static string FileDialogs_OK {
            get {
                return ResourceManager.GetString("FileDialogs_OK", resourceCulture);
            }
        }
        
        public static string FileDialogs_Open {
            get {
                return ResourceManager.GetString("FileDialogs_Open", resourceCulture);
            }
        }
        
        public static string FileDialogs_OpenFileDialogHeader {
            get {
                return ResourceManager.GetString("FileDialogs_OpenFileDialogHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_OpenFolder {
            get {
                return ResourceManager.GetString("FileDialogs_OpenFolder", resourceCulture);
            }
        }
        
        public static string FileDialogs_OpenFolderDialogHeader {
            get {
                return ResourceManager.GetString("FileDialogs_OpenFolderDialogHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_OpenReadOnly {
            get {
                return ResourceManager.GetString("FileDialogs_OpenReadOnly", resourceCulture);
            }
        }
        
        public static string FileDialogs_Paste {
            get {
                return ResourceManager.GetString("FileDialogs_Paste", resourceCulture);
            }
        }
        
        public static string FileDialogs_Properties {
            get {
                return ResourceManager.GetString("FileDialogs_Properties", resourceCulture);
            }
        }
        
        public static string FileDialogs_Rename {
            get {
                return ResourceManager.GetString("FileDialogs_Rename", resourceCulture);
            }
        }
        
        public static string FileDialogs_ReplacementQuestion {
            get {
                return ResourceManager.GetString("FileDialogs_ReplacementQuestion", resourceCulture);
            }
        }
        
        public static string FileDialogs_Save {
            get {
                return ResourceManager.GetString("FileDialogs_Save", resourceCulture);
            }
        }
        
        public static string FileDialogs_SaveAsType {
            get {
                return ResourceManager.GetString("FileDialogs_SaveAsType", resourceCulture);
            }
        }
        
        public static string FileDialogs_SaveFileDialogHeader {
            get {
                return ResourceManager.GetString("FileDialogs_SaveFileDialogHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_SearchIn {
            get {
                return ResourceManager.GetString("FileDialogs_SearchIn", resourceCulture);
            }
        }
        
        public static string FileDialogs_SearchResults {
            get {
                return ResourceManager.GetString("FileDialogs_SearchResults", resourceCulture);
            }
        }
        
        public static string FileDialogs_SizeHeader {
            get {
                return ResourceManager.GetString("FileDialogs_SizeHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_SmallIcons {
            get {
                return ResourceManager.GetString("FileDialogs_SmallIcons", resourceCulture);
            }
        }
        
        public static string FileDialogs_Tiles {
            get {
                return ResourceManager.GetString("FileDialogs_Tiles", resourceCulture);
            }
        }
        
        public static string FileDialogs_TypeHeader {
            get {
                return ResourceManager.GetString("FileDialogs_TypeHeader", resourceCulture);
            }
        }
        
        public static string FileDialogs_Up {
            get {
                return ResourceManager.GetString("FileDialogs_Up", resourceCulture);
            }
        }
        
        public static string FileDialogs_View {
            get {
                return ResourceManager.GetString("FileDialogs_View", resourceCulture);
            }
        }
        
        public static string FileDialogs_Yes {
            get {
                return ResourceManager.GetString("FileDialogs_Yes", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_BeginningOfDocumentReachedMessage {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_BeginningOfDocumentReachedMessage", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_CaseSensitive {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_CaseSensitive", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_DialogFilter_PDF {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_DialogFilter_PDF", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_EndOfDocumentReachedMessage {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_EndOfDocumentReachedMessage", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_Enter_Password {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_Enter_Password", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_FindDialogHeader {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_FindDialogHeader", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_FindNext {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_FindNext", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_FindPrevious {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_FindPrevious", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_FitWidth {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_FitWidth", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_NavigationPane_Bookmarks {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_NavigationPane_Bookmarks", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_NavigationPane_BookmarksDescription {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_NavigationPane_BookmarksDescription", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_NavigationPane_SyncCurrentBookmark {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_NavigationPane_SyncCurrentBookmark", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_Options {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_Options", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_Password {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_Password", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_Password_Required {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_Password_Required", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_SearchInTheDocument {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_SearchInTheDocument", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_UseRegularExpression {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_UseRegularExpression", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_WholeWordsOnly {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_WholeWordsOnly", resourceCulture);
            }
        }
        
        public static string FixedDocumentViewers_ZoomToPageLevel {
            get {
                return ResourceManager.GetString("FixedDocumentViewers_ZoomToPageLevel", resourceCulture);
            }
        }
        
        public static string GridViewAlwaysVisibleNewRow {
            get {
                return ResourceManager.GetString("GridViewAlwaysVisibleNewRow", resourceCulture);
            }
        }
        
        public static string GridViewClearFilter {
            get {
                return ResourceManager.GetString("GridViewClearFilter", resourceCulture);
            }
        }
        
        public static string GridViewColumnsSelectionButtonTooltip {
            get {
                return ResourceManager.GetString("GridViewColumnsSelectionButtonTooltip", resourceCulture);
            }
        }
        
        public static string GridViewFilter {
            get {
                return ResourceManager.GetString("GridViewFilter", resourceCulture);
            }
        }
        
        public static string GridViewFilterAnd {
            get {
                return ResourceManager.GetString("GridViewFilterAnd", resourceCulture);
            }
        }
        
        public static string GridViewFilterContains {
            get {
                return ResourceManager.GetString("GridViewFilterContains", resourceCulture);
            }
        }
        
        public static string GridViewFilterDistinctValueNull {
            get {
                return ResourceManager.GetString("GridViewFilterDistinctValueNull", resourceCulture);
            }
        }
        
        public static string GridViewFilterDistinctValueSearch {
            get {
                return ResourceManager.GetString("GridViewFilterDistinctValueSearch", resourceCulture);
            }
        }
        
        public static string GridViewFilterDistinctValueStringEmpty {
            get {
                return ResourceManager.GetString("GridViewFilterDistinctValueStringEmpty", resourceCulture);
            }
        }
        
        public static string GridViewFilterDoesNotContain {
            get {
                return ResourceManager.GetString("GridViewFilterDoesNotContain", resourceCulture);
            }
        }
        
        public static string GridViewFilterEndsWith {
            get {
                return ResourceManager.GetString("GridViewFilterEndsWith", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsContainedIn {
            get {
                return ResourceManager.GetString("GridViewFilterIsContainedIn", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsEmpty {
            get {
                return ResourceManager.GetString("GridViewFilterIsEmpty", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsEqualTo {
            get {
                return ResourceManager.GetString("GridViewFilterIsEqualTo", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsFalse {
            get {
                return ResourceManager.GetString("GridViewFilterIsFalse", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsGreaterThan {
            get {
                return ResourceManager.GetString("GridViewFilterIsGreaterThan", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsGreaterThanOrEqualTo {
            get {
                return ResourceManager.GetString("GridViewFilterIsGreaterThanOrEqualTo", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsLessThan {
            get {
                return ResourceManager.GetString("GridViewFilterIsLessThan", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsLessThanOrEqualTo {
            get {
                return ResourceManager.GetString("GridViewFilterIsLessThanOrEqualTo", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsNotContainedIn {
            get {
                return ResourceManager.GetString("GridViewFilterIsNotContainedIn", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsNotEmpty {
            get {
                return ResourceManager.GetString("GridViewFilterIsNotEmpty", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsNotEqualTo {
            get {
                return ResourceManager.GetString("GridViewFilterIsNotEqualTo", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsNotNull {
            get {
                return ResourceManager.GetString("GridViewFilterIsNotNull", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsNull {
            get {
                return ResourceManager.GetString("GridViewFilterIsNull", resourceCulture);
            }
        }
        
        public static string GridViewFilterIsTrue {
            get {
                return ResourceManager.GetString("GridViewFilterIsTrue", resourceCulture);
            }
        }
        
        public static string GridViewFilterMatchCase {
            get {
                return ResourceManager.GetString("GridViewFilterMatchCase", resourceCulture);
            }
        }
        
        public static string GridViewFilterOr {
            get {
                return ResourceManager.GetString("GridViewFilterOr", resourceCulture);
            }
        }
        
        public static string GridViewFilterSelectAll {
            get {
                return ResourceManager.GetString("GridViewFilterSelectAll", resourceCulture);
            }
        }
        
        public static string GridViewFilterShowRowsWithValueThat {
            get {
                return ResourceManager.GetString("GridViewFilterShowRowsWithValueThat", resourceCulture);
            }
        }
        
        public static string GridViewFilterStartsWith {
            get {
                return ResourceManager.GetString("GridViewFilterStartsWith", resourceCulture);
            }
        }
        
        public static string GridViewGroupPanelText {
            get {
                return ResourceManager.GetString("GridViewGroupPanelText", resourceCulture);
            }
        }
        
        public static string GridViewGroupPanelTopText {
            get {
                return ResourceManager.GetString("GridViewGroupPanelTopText", resourceCulture);
            }
        }
        
        public static string GridViewGroupPanelTopTextGrouped {
            get {
                return ResourceManager.GetString("GridViewGroupPanelTopTextGrouped", resourceCulture);
            }
        }
        
        public static string GridViewSearchPanelTopText {
            get {
                return ResourceManager.GetString("GridViewSearchPanelTopText", resourceCulture);
            }
        }
    }
}
