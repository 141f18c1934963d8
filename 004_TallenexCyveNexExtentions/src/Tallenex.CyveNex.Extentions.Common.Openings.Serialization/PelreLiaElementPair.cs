using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// A saved crossing: the cutting element (Main) and its host (Linked); a joined opening keeps the pairs it was made of as SubOpenings.
    /// </summary>
    public class PelreLiaElementPair
    {
        public PelreLiaCutElement Main = new PelreLiaCutElement();
        public PelreLiaCutElement Linked = new PelreLiaCutElement();
        public List<PelreLiaElementPair> SubOpenings;
        public ElementChangeType elementChangeType = ElementChangeType.NotChanged;
        public string PseudoUID;
        public bool IsIFCElement;
        public string IFC_GUID;
        public IFCElementData IFCElementData;

        public PelreLiaElementPair()
        {
        }

        /// <summary>
        /// The pair of an element (an opening made without a cutting element) and its host, under a new pseudo id (the read job's rows find their pairs by it);
        /// an MEP curve gives the pair its shape and size (the read job keeps a shape the pair has).
        /// </summary>
        public PelreLiaElementPair(Element main, Element host)
        {
            PseudoUID = System.Guid.NewGuid().ToString();
            Init(Main, main);
            if (main is MEPCurve mepCurve)
            {
                Main.ElementForm = CORvtCut.ReadShapeAndSize(Main, mepCurve);
            }
            Init(Linked, host);
            Linked.originalHostId = host.Id.IntegerValue;
        }

        private static void Init(PelreLiaCutElement cutElement, Element element)
        {
            cutElement.Id = element.Id.IntegerValue;
            cutElement.uId = element.UniqueId;
            if (element.Category != null)
            {
                cutElement.InitCategory(element.Category.Id.IntegerValue, element.Category.Name);
            }
            if (element.Document.IsLinked)
            {
                cutElement.LinkedFileName = element.Document.Title;
            }
        }
    }
}
