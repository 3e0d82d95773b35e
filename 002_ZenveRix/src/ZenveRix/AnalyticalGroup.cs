namespace ZenveRix
{
    /// <summary>
    /// Тип аналитической группы; в хранилище группы записан как int.
    /// </summary>
    enum AnalyticalGroup
    {
        Space,
        Wall,
        Building
    }
}
