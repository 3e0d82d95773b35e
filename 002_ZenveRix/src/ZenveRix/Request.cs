/*
 * Passes one pending command from the panel to code run by Revit through an external event. The
 * panel stores a RequestId in Request; when Revit calls Execute, the handler takes it, resetting
 * the slot to None, and runs the matching steps on Model and the parent panel. Parent and Model
 * must be set before the event is raised, since Execute uses them without null checks. Commands
 * other than None and Diagramm end by refreshing the entity button, and any exception is caught
 * and answered by clearing temporary elements and the diagram and turning the loading state off.
 */
using Autodesk.Revit.UI;
using System;
using System.Threading;

namespace ZenveRix
{
    class Request
    {
        /// <summary>
        /// Holds a RequestId as int so Interlocked can swap it; only the latest Make before a Take
        /// is kept.
        /// </summary>
        private int m_Request;
        public RequestId Take()
        {
            // Reads and clears in one atomic step, so a request is handed out once and later Takes
            // return None until Make is called again.
            return (RequestId)Interlocked.Exchange(ref m_Request, (int)RequestId.None);
        }
        public void Make(RequestId request)
        {
            Interlocked.Exchange(ref m_Request, (int)request);
        }
        public Request()
        {
            m_Request = (int)RequestId.None;
        }
    }

    class RequestHandler : IExternalEventHandler
    {
        private Request m_Request;
        public Request Request
        { get { return m_Request; } }

        private InsolPanel m_Parent;
        public InsolPanel Parent
        { get { return m_Parent; } set { m_Parent = value; } }

        private Model m_Model;
        public Model Model
        { get { return m_Model; } set { m_Model = value; } }

        public RequestHandler()
        {
            m_Request = new Request();
            m_Parent = null;
            m_Model = null;
        }

        /// <summary>
        /// Repeats pick-and-calculate until an exception ends it: each pass selects a face or a
        /// face point, per the window type, clears temporary elements and builds the insolation
        /// face. On an exception with IsNorm true the text size is changed and picking goes on;
        /// otherwise the colour scales are refreshed and only a ContinueException keeps the loop
        /// running.
        /// </summary>
        private void InsolationInPoint()
        {
            bool flag = true;
            m_Parent.UpdateColorScales();
            while (flag)
            {
                try
                {
                    if (m_Parent.GetWindowType() == Wnd_type.create_faces)
                        m_Model.SelectFace();
                    else
                        m_Model.SelectFacePoint();

                    // The loading state is on only while old temporary elements are removed and
                    // the new face is built; the catch turns it off as well, so an exception here
                    // does not leave it on.
                    m_Parent.Loading(true);
                    m_Model.DeleteAllTemp();

                    m_Model.CreateInsolFace();
                    m_Parent.Loading(false);
                }
                catch (Exception e)
                {
                    m_Parent.Loading(false);
                    m_Model.DeleteAllTemp();
                    if (m_Parent.IsNorm())
                    {
                        m_Model.ChangeTextSize();
                    }
                    else
                    {
                        m_Parent.UpdateColorScales();

                        if (e.GetType() == typeof(ContinueException))
                        {
                            continue;
                        }
                        flag = false;
                    }
                }
            }
        }
        /// <summary>
        /// Clears temporary elements and any drawn diagram first, so the insolation faces are drawn
        /// after the old diagram is removed.
        /// </summary>
        private void Diagramm()
        {
            m_Model.DeleteAllTemp();
            DeleteDiagramm();

            m_Parent.GetCalcType();
            m_Model.DrawInsolFaces();
        }


        private void AfterDiagramm()
        {
            m_Model.UpdateView();
            m_Parent.EnabledControls_BlockAll(true);

            // If the panel still reports a diagram being created, its click handler is called
            // again.
            if (m_Parent.IsDiagramCreating())
                m_Parent.DiagrammOnClick();
        }

        /// <summary>
        /// Hides the diagram scale and refreshes the colour scales on the panel before the model
        /// removes the diagram.
        /// </summary>
        private void DeleteDiagramm()
        {
            m_Parent.HiddenDiagrammScale();
            m_Parent.UpdateColorScales();
            m_Model.DeleteDiagramm();
        }
        private void CheckEntityButton()
        {
            m_Parent.SetEntityEnabled(m_Model.IsEntity());
        }
        public virtual string GetName()
        {
            return "InsolPanel Handler";
        }
        public virtual void Execute(UIApplication uiapp)
        {
            try
            {
                // Take clears the slot, so the same request is not run twice even if the event is
                // raised again.
                switch (m_Request.Take())
                {
                    // None and Diagramm return early and skip the entity-button refresh at the
                    // end; get_cardinall_directions and SelectFacePoint do nothing but that
                    // refresh.
                    case RequestId.None:
                        return;
                    case RequestId.get_cardinall_directions:
                        break;
                    case RequestId.insolation_in_point:
                        InsolationInPoint();
                        break;
                    case RequestId.Diagramm:
                        Diagramm();
                        return;
                    case RequestId.DeleteDiagramm://4
                        {
                            m_Model.DeleteAllTemp();

                            DeleteDiagramm();
                            m_Parent.ClearInfo();
                        }
                        break;

                    case RequestId.SaveDiagrammData://5
                        m_Model.SaveDiagrammData();
                        break;

                    case RequestId.DeleteDiagrammData://6
                        m_Model.DeleteDiagrammData();
                        break;

                    case RequestId.OpenDiagrammData: //7
                        {
                            m_Model.DeleteAllTemp();
                            DeleteDiagramm();
                            m_Model.TimePrediction();
                            m_Model.OpenDiagrammData();
                            break;
                        }

                    case RequestId.SelectObjectsContent:
                        {
                            DeleteDiagramm();
                            m_Model.ClearSelectedElements();
                            m_Model.TimePrediction();
                            break;
                        }
                    case RequestId.OnClickSelectObjectsContent:
                        {
                            DeleteDiagramm();
                            m_Model.OnClickSelectObjectsContent();
                            m_Model.TimePrediction();
                            break;
                        }
                    case RequestId.DeleteSelectedObjectsContent:
                        {
                            DeleteDiagramm();
                            m_Model.TimePrediction();
                            break;
                        }
                    case RequestId.PropertyPrediction:
                        DeleteDiagramm();
                        m_Model.PropertyPrediction();
                        break;

                    case RequestId.SelectFacePoint:
                        break;

                    case RequestId.DeleteSelectedObjectsContent3:
                        {
                            DeleteDiagramm();
                            m_Model.OnDeleteObjectsContent(true);
                            m_Model.TimePrediction();
                            break;
                        }
                    case RequestId.DeleteSelectedObjectsContent2:
                        {
                            DeleteDiagramm();
                            m_Model.OnDeleteObjectsContent(false);
                            m_Model.TimePrediction();
                            break;
                        }
                    case RequestId.CalcOneFace:
                        m_Model.CalcOneFace();
                        break;

                    case RequestId.AfterDiagramm:
                        AfterDiagramm();
                        break;
                }
                // Runs after every case that breaks, so the panel's entity button follows the
                // model's IsEntity state.
                CheckEntityButton();
            }
            catch (Exception)
            {
                // An exception from any request is absorbed here: temporary elements and the
                // diagram are removed, panel info is cleared and loading is switched off.
                m_Model.DeleteAllTemp();
                DeleteDiagramm();
                m_Parent.ClearInfo();
                m_Parent.Loading(false);
            }
        }
    }
}
