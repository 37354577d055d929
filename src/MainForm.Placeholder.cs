namespace Zennetia.Tdc
{
    /// <summary>
    /// Keeps the MainForm type in the build while MainForm*.cs are left out of it: foundPeaksClick.cs
    /// loads its icons relative to typeof(MainForm). Deleted when MainForm*.cs come into the build.
    /// </summary>
    partial class MainForm
    {
    }
}
