using System;
using System.Linq;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The licence check. The user's authorization codes are kept with the settings; each code
    /// that passes the check grants product models, and the authorization level is what the
    /// passing codes grant together: none without them. A code is a name, five digits and nine
    /// digits, e.g. "NAME-12345-123456789". Verifying the digits of a code belongs to the maker's
    /// licensing scheme, which this program does not hold, so no code passes and the level stays
    /// none.
    /// </summary>
    public static class Authorization
    {
        /// <summary>
        /// Raised when a code is added or removed.
        /// </summary>
        public static event EventHandler AuthorizationChanged;

        /// <summary>
        /// The codes the user keeps, passing or not.
        /// </summary>
        public static string[] Codes
        {
            get { return AppSettings.AuthorizationCodes; }
        }

        /// <summary>
        /// The product models the passing codes grant together.
        /// </summary>
        public static ProductModelType AuthorizationLevel
        {
            get
            {
                ProductModelType level = ProductModelType.Unknown;
                foreach (string code in Codes)
                {
                    ProductModelType grants;
                    bool factory;
                    if (Check(code, out grants, out factory))
                    {
                        level |= grants;
                    }
                }
                return level;
            }
        }

        /// <summary>
        /// Whether a passing code grants factory use.
        /// </summary>
        public static bool IsFactoryUser
        {
            get
            {
                ProductModelType grants;
                bool factory = false;
                return Codes.Any(code => Check(code, out grants, out factory) && factory);
            }
        }

        /// <summary>
        /// Whether every model is authorized.
        /// </summary>
        public static bool IsAuthorized(ProductModelType models)
        {
            return (AuthorizationLevel & models) == models;
        }

        /// <summary>
        /// An evaluation user has no passing code.
        /// </summary>
        public static bool IsEvaluationUser()
        {
            ProductModelType grants;
            bool factory;
            return !Codes.Any(code => Check(code, out grants, out factory));
        }

        /// <summary>
        /// Keeps the code if it passes the check and is not kept already. Returns whether it was
        /// kept.
        /// </summary>
        public static bool AddCode(string code)
        {
            ProductModelType grants;
            bool factory;
            code = code.Trim().ToUpperInvariant();
            if (!Check(code, out grants, out factory) || Array.IndexOf(Codes, code) >= 0)
            {
                return false;
            }
            AppSettings.AuthorizationCodes = Codes.Concat(new[] { code }).ToArray();
            AuthorizationChanged?.Invoke(null, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Removes the code. Returns false, keeping it, when the codes cannot be stored.
        /// </summary>
        public static bool RemoveCode(string code)
        {
            string[] before = Codes;
            AppSettings.AuthorizationCodes = before.Where(kept => kept != code).ToArray();
            if (!AppSettings.Save())
            {
                AppSettings.AuthorizationCodes = before;
                return false;
            }
            AuthorizationChanged?.Invoke(null, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Only the maker's licensing scheme can verify a code and say what it grants; it is not
        /// part of this program, so every code fails.
        /// </summary>
        private static bool Check(string code, out ProductModelType grants, out bool factory)
        {
            grants = ProductModelType.Unknown;
            factory = false;
            return false;
        }
    }
}
