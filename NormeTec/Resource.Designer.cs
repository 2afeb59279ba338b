namespace NormeTec
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute(), System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource
    {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("NormeTec.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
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

        internal static string CreateDaily
        {
            get
            {
                return ResourceManager.GetString("CreateDaily", resourceCulture);
            }
        }

        internal static string CreateDefinition
        {
            get
            {
                return ResourceManager.GetString("CreateDefinition", resourceCulture);
            }
        }

        internal static string CreateEventList
        {
            get
            {
                return ResourceManager.GetString("CreateEventList", resourceCulture);
            }
        }

        internal static string CreateProcedure
        {
            get
            {
                return ResourceManager.GetString("CreateProcedure", resourceCulture);
            }
        }

        internal static string CreateTable
        {
            get
            {
                return ResourceManager.GetString("CreateTable", resourceCulture);
            }
        }

        internal static string CreateTest
        {
            get
            {
                return ResourceManager.GetString("CreateTest", resourceCulture);
            }
        }

        internal static string CreateTrigger
        {
            get
            {
                return ResourceManager.GetString("CreateTrigger", resourceCulture);
            }
        }

        internal static string UpdateSQL
        {
            get
            {
                return ResourceManager.GetString("UpdateSQL", resourceCulture);
            }
        }
    }
}
