namespace ZenveRix
{
    /// <summary>
    /// Sun - солнце видно, TempTime - затенено, BackHome - солнце за фасадом.
    /// </summary>
    enum SectorType
    {
        Sun,
        TempTime,
        BackHome,
        Compas
    }
}
