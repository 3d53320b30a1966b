//------------------------------------------------------------------------------
// Strongly typed access to Resources.resx, in the form the resource generator writes.
//------------------------------------------------------------------------------

namespace Veldedor.Core.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Veldedor.Core.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CheckUpdate { get { return ResourceManager.GetString("CheckUpdate", resourceCulture); } }
        internal static string AvalaibleUpdates { get { return ResourceManager.GetString("AvalaibleUpdates", resourceCulture); } }
        internal static string SkipLabelLauncher { get { return ResourceManager.GetString("SkipLabelLauncher", resourceCulture); } }
        internal static string ValidateLabelLauncher { get { return ResourceManager.GetString("ValidateLabelLauncher", resourceCulture); } }
        internal static string ServerError { get { return ResourceManager.GetString("ServerError", resourceCulture); } }
        internal static string ContinueLabelLauncher { get { return ResourceManager.GetString("ContinueLabelLauncher", resourceCulture); } }
        internal static string NetworkError { get { return ResourceManager.GetString("NetworkError", resourceCulture); } }
        internal static string RetryLabelLauncher { get { return ResourceManager.GetString("RetryLabelLauncher", resourceCulture); } }
        internal static string DownloadingUpdates { get { return ResourceManager.GetString("DownloadingUpdates", resourceCulture); } }
    }
}
