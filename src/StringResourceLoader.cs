namespace CS_Tubes_in_floor_slabs_Net_m063
{
    /// <summary>
    /// The product hides its own strings behind ids, and their texts are not part of this
    /// source. They are not decoded here: each id's text is the id itself, so every hidden string
    /// stays distinct and the same at every call.
    /// </summary>
    internal static class StringResourceLoader
    {
        public static string GetString(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
