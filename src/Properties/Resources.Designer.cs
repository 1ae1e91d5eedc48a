using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace CronusProUpgrade.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    [CompilerGenerated]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap GamepackIcon
        {
            get
            {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("GamepackIcon", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap GpcScriptIcon
        {
            get
            {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("GpcScriptIcon", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap RemapperProfileIcon
        {
            get
            {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("RemapperProfileIcon", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap VisualScriptingIcon
        {
            get
            {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("VisualScriptingIcon", resourceCulture);
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("CronusProUpgrade.Properties.Resources", typeof(Resources).Assembly);

                }
                return resourceMan;
            }
        }

    }
}
