namespace Zennetia.Tdc
{
    /// <summary>
    /// One ZennetiaWeb account as kept in Accounts.xml: its user name, password and auto-sync
    /// interval in seconds.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public class ZennetiaWebUserXml
    {
        public string User;
        public string Password;
        public int AutoSyncInterval;
    }
}
