using System;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Downloads Globalstar and Iridium data from e-mail and web accounts.
    /// </summary>
    public class EmailDownloader
    {
        /// <summary>
        /// The first and the last day a LiNC download can cover.
        /// </summary>
        public static readonly DateTime ConstantLiNCFirstDate = new DateTime(2000, 1, 1);

        public static readonly DateTime ConstantLiNCEndDate = new DateTime(2099, 12, 31);
    }
}
