namespace ZenveRix
{
    /// <summary>
    /// Тип окна; в сохраненных данных хранится как int.
    /// </summary>
    enum Wnd_type
    {
        create_faces,
        Empty,
        ExitLeft,
        ExitLeftRight,
        ExitRight,
        WindowIsland,
        WindowDependent
    }
}
