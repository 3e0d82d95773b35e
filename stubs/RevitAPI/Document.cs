// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: a document that holds its
// elements, the element collector and the document's creation object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        private int nextId = 1;

        // Stand-in only: Revit makes documents itself.
        public Document()
        {
            Create = new Creation.Document(this);
            Application = ApplicationServices.Application.Current;
            Application.Documents.Insert(this);
            PathName = string.Empty;
            Title = string.Empty;
        }

        public Creation.Document Create { get; }
        public ApplicationServices.Application Application { get; }
        public string PathName { get; }
        public string Title { get; }

        // Set through UIDocument.ActiveView.
        public View ActiveView { get; internal set; }

        public Element GetElement(ElementId id)
        {
            Element element;
            if (id == null)
                return null;
            return elements.TryGetValue(id.IntegerValue, out element) ? element : null;
        }

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            List<ElementId> deleted = new List<ElementId>();
            // This removes only this element and gives an empty collection for an unknown id,
            // while Revit also deletes the elements that depend on it and returns their ids too.
            if (elements.Remove(elementId.IntegerValue))
                deleted.Add(elementId);
            return deleted;
        }

        // Opening a family needs the family's own file.
        public Document EditFamily(Family loadedFamily) => throw new NotSupportedException();

        /// <summary>
        /// saveModified is ignored, so nothing is ever saved, while Revit saves a modified document
        /// first when it is true.
        /// </summary>
        public bool Close(bool saveModified) => Application.Documents.Erase(this);

        internal ElementId AddElement(Element element)
        {
            ElementId id = new ElementId(nextId++);
            elements.Add(id.IntegerValue, element);
            return id;
        }

        internal IEnumerable<Element> Elements => elements.Values;
    }

    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> items = new List<Document>();

        public DocumentSet() { }

        public int Size => items.Count;
        public bool Insert(Document item)
        {
            if (items.Contains(item))
                return false;
            items.Add(item);
            return true;
        }
        internal bool Erase(Document item) => items.Remove(item);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document document;
        private readonly View view;
        private readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            this.document = document;
        }

        // Elements shown in the view: no element types, nothing hidden in it.
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            this.document = document;
            view = (View)document.GetElement(viewId);
        }

        public FilteredElementCollector OfClass(Type type)
        {
            filters.Add(e => type.IsInstanceOfType(e));
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category) => OfCategoryId(new ElementId(category));

        public FilteredElementCollector OfCategoryId(ElementId categoryId)
        {
            filters.Add(e => e.Category != null && e.Category.Id == categoryId);
            return this;
        }

        public IList<Element> ToElements() => Collect().ToList();
        public ICollection<ElementId> ToElementIds() => Collect().Select(e => e.Id).ToList();

        public IEnumerator<Element> GetEnumerator() => Collect().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }

        private List<Element> Collect()
        {
            // A collector with no filter returns every element here, while Revit throws when a
            // collector without a filter is iterated.
            IEnumerable<Element> result = document.Elements;
            if (view != null)
                result = result.Where(e => !(e is ElementType) && !view.IsHidden(e.Id));
            foreach (Func<Element, bool> filter in filters)
                result = result.Where(filter);
            return result.ToList();
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        private readonly Autodesk.Revit.DB.Document document;

        internal Document(Autodesk.Revit.DB.Document document)
        {
            this.document = document;
        }

        // The element kind follows the curve: a line gives a ModelLine, an arc a ModelArc.
        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            // The curve is not checked against the sketch plane, whereas Revit throws when the
            // curve does not lie in that plane.
            if (geometryCurve is Line)
                return new ModelLine(document, geometryCurve, sketchPlane);
            if (geometryCurve is Arc)
                return new ModelArc(document, geometryCurve, sketchPlane);
            return new ModelCurve(document, geometryCurve, sketchPlane);
        }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            return new Group(document, new GroupType(document), elementIds);
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;

    public class Application
    {
        // One application per process, holding every open document.
        internal static readonly Application Current = new Application();

        private Application()
        {
            Documents = new DocumentSet();
        }

        public DocumentSet Documents { get; }
    }
}
