namespace Zennetia.Tdc
{
    partial class MainForm
    {
    }
}
