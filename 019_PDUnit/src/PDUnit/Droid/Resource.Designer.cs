#pragma warning disable 1591

namespace PDUnit.Droid {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.2.0.155")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
    }
}
#pragma warning restore 1591
