namespace Zennetia.Tdc
{
    /// <summary>
    /// How report latitudes and longitudes show their direction: a sign, or a hemisphere letter.
    /// </summary>
    public enum GpsDirectionFormat
    {
        Signed,
        Letter
    }
}
