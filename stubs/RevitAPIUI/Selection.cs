// Stand-in for the Revit 2020 API (RevitAPIUI.dll), not Autodesk's code: the selection. Picks
// need a user working in Revit's views, so they throw NotSupportedException.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Nothing,
        Element,
        Face
    }

    [Flags]
    public enum ObjectSnapTypes
    {
        WorkPlaneGrid = 8
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        private List<ElementId> selected = new List<ElementId>();

        internal Selection() { }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            // Only a copy of the ids is kept here, while Revit also changes the selection the user
            // sees.
            selected = new List<ElementId>(elementIds);
        }

        public Reference PickObject(ObjectType objectType) => throw new NotSupportedException();

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => throw new NotSupportedException();

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, IList<Reference> pPreSelected) => throw new NotSupportedException();

        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt) => throw new NotSupportedException();
    }
}
