/// <summary>
/// Вид легенды ColorScale.
/// </summary>
enum FTypes
{
    DISCRET_BASE_VALUES,
    BEGIN_END_INTERVAL
}
