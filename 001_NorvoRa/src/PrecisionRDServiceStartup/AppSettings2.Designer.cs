namespace PrecisionRDServiceStartup {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class AppSettings2 : global::System.Configuration.ApplicationSettingsBase {
        
        private static AppSettings2 defaultInstance = ((AppSettings2)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AppSettings2())));
        
        public static AppSettings2 Instance {
            get {
                return defaultInstance;
            }
        }
    }
}
