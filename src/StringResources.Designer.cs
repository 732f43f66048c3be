namespace Renvador.ArmDevTool.Scons {
    
    
    /// <summary>
    ///   厳密に型指定されたリソース クラスなどを検索するためのメソッドを提供します。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class StringResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal StringResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager(typeof(StringResources).FullName, typeof(StringResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string UiStringMessageBoxEnd {
            get {
                return ResourceManager.GetString("UiStringMessageBoxEnd", resourceCulture);
            }
        }
        
        internal static string UiStringMessageBoxResult {
            get {
                return ResourceManager.GetString("UiStringMessageBoxResult", resourceCulture);
            }
        }
        
        internal static string UiStringMessageBoxOutput {
            get {
                return ResourceManager.GetString("UiStringMessageBoxOutput", resourceCulture);
            }
        }
        
        internal static string UiStringMessageBeginOperation {
            get {
                return ResourceManager.GetString("UiStringMessageBeginOperation", resourceCulture);
            }
        }
        
        internal static string UiStringMessageCanNotSuchOperation {
            get {
                return ResourceManager.GetString("UiStringMessageCanNotSuchOperation", resourceCulture);
            }
        }
        
        internal static string UiStringButtonShowFolder {
            get {
                return ResourceManager.GetString("UiStringButtonShowFolder", resourceCulture);
            }
        }
        
        internal static string UiStringMenuItemNameBuild {
            get {
                return ResourceManager.GetString("UiStringMenuItemNameBuild", resourceCulture);
            }
        }
        
        internal static string UiStringMenuItemNameConfigure {
            get {
                return ResourceManager.GetString("UiStringMenuItemNameConfigure", resourceCulture);
            }
        }
        
        internal static string UiStringMenuItemNameAlclean {
            get {
                return ResourceManager.GetString("UiStringMenuItemNameAlclean", resourceCulture);
            }
        }
        
        internal static string UiStringSelectProcessors {
            get {
                return ResourceManager.GetString("UiStringSelectProcessors", resourceCulture);
            }
        }
        
        internal static string UiStringLabelCurrentAlsdk {
            get {
                return ResourceManager.GetString("UiStringLabelCurrentAlsdk", resourceCulture);
            }
        }
        
        internal static string UiStringLabelCurrentGeko {
            get {
                return ResourceManager.GetString("UiStringLabelCurrentGeko", resourceCulture);
            }
        }
        
        internal static string UiStringLabelInvalidSettingFile {
            get {
                return ResourceManager.GetString("UiStringLabelInvalidSettingFile", resourceCulture);
            }
        }
        
        internal static string UiStringLabelInvalidSettingFile2 {
            get {
                return ResourceManager.GetString("UiStringLabelInvalidSettingFile2", resourceCulture);
            }
        }
        
        internal static string UiStringLabelAlcompiler {
            get {
                return ResourceManager.GetString("UiStringLabelAlcompiler", resourceCulture);
            }
        }
        
        internal static string UiStringLabelGeksc {
            get {
                return ResourceManager.GetString("UiStringLabelGeksc", resourceCulture);
            }
        }
    }
}
