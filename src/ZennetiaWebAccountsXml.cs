namespace Zennetia.Tdc
{
    /// <summary>
    /// The ZennetiaWeb accounts of one data manager (Accounts.xml). Users is a field, so the
    /// managers can resize it in place.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public class ZennetiaWebAccountsXml
    {
        public ZennetiaWebUserXml[] Users;
        public bool ShowPasswordFlag;
    }
}
