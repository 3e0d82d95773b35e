// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: attributes, exceptions,
// events and the few types of the smaller namespaces the add-in imports.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual = 1
    }

    public enum RegenerationOption
    {
        Manual = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option)
        {
            Option = option;
        }

        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException() { }
        public ApplicationException(string message) : base(message) { }
    }

    // Thrown when the user cancels an operation such as a pick.
    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException() { }
        public OperationCanceledException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs
    {
        internal ApplicationInitializedEventArgs() { }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class TopographySurface : Element
    {
        private readonly List<XYZ> points;

        private TopographySurface(Document document, IList<XYZ> points) : base(document)
        {
            this.points = new List<XYZ>(points);
        }

        /// <summary>
        /// The stub checks neither the point count nor an open transaction, while Revit needs at
        /// least three points and a started transaction.
        /// </summary>
        public static TopographySurface Create(Document document, IList<XYZ> points) => new TopographySurface(document, points);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctSettings : Element
    {
        internal DuctSettings(Document document) : base(document) { }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeSettings : Element
    {
        internal PipeSettings(Document document) : base(document) { }
    }
}
