#pragma warning disable 1591


namespace PDUnit.Droid {
    // Aapt.exe generated from resources.arsc
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
