namespace ZenveRix
{
    /// <summary>
    /// Запросы панели к модели; Request хранит их как int.
    /// </summary>
    enum RequestId
    {
        None,
        get_cardinall_directions,
        insolation_in_point,
        Diagramm,
        DeleteDiagramm,
        SaveDiagrammData,
        DeleteDiagrammData,
        OpenDiagrammData,
        SelectObjectsContent,
        OnClickSelectObjectsContent,
        DeleteSelectedObjectsContent,
        PropertyPrediction,
        SelectFacePoint,
        DeleteSelectedObjectsContent3,
        DeleteSelectedObjectsContent2,
        CalcOneFace,
        AfterDiagramm
    }
}
