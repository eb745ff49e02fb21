namespace TORLANOR.ThermaPalm.BasicPlus.Properties {
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TORLANOR.ThermaPalm.BasicPlus.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap Symbols_Warning_48x48 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Symbols_Warning_48x48")));
            }
        }
    }
}
