namespace POPconAdmin.Resources
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class ValidationStrings
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal ValidationStrings()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("POPconAdmin.Resources.ValidationStrings", typeof(ValidationStrings).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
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

        internal static string strCanNotBeZero
        {
            get
            {
                return ResourceManager.GetString("strCanNotBeZero", resourceCulture);
            }
        }

        internal static string strMustBeDomain
        {
            get
            {
                return ResourceManager.GetString("strMustBeDomain", resourceCulture);
            }
        }

        internal static string strMustBeDomainsList
        {
            get
            {
                return ResourceManager.GetString("strMustBeDomainsList", resourceCulture);
            }
        }

        internal static string strMustBeEmail
        {
            get
            {
                return ResourceManager.GetString("strMustBeEmail", resourceCulture);
            }
        }

        internal static string strMustBeNumber
        {
            get
            {
                return ResourceManager.GetString("strMustBeNumber", resourceCulture);
            }
        }

        internal static string strRequiredValue
        {
            get
            {
                return ResourceManager.GetString("strRequiredValue", resourceCulture);
            }
        }
    }
}
