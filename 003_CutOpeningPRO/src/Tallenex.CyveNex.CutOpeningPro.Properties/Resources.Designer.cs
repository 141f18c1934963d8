namespace Tallenex.CyveNex.CutOpeningPro.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Tallenex.CyveNex.CutOpeningPro.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string ApplicationData_Product {
            get {
                return ResourceManager.GetString("ApplicationData_Product", resourceCulture);
            }
        }
        
        internal static string ApplicationData_SubProduct {
            get {
                return ResourceManager.GetString("ApplicationData_SubProduct", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap Autjoin {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Autjoin", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap CO_Cut_out {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("CO_Cut_out", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Cross {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Cross", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap icon_16x16_about1 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_16x16_about1", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap icon_16x16_Help {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("icon_16x16_Help", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Offset {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Offset", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap RecommendedUpdate {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RecommendedUpdate", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap RecommendedUpdate32 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RecommendedUpdate32", resourceCulture)));
            }
        }
    }
}
