// Stand-in for Autodesk Revit's API: FilteredElementCollector and the filters it passes the document's elements through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        public abstract bool PassesElement(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;
        public ElementClassFilter(Type type) { _type = type; }
        public override bool PassesElement(Element element) { return _type.IsInstanceOfType(element); }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId _categoryId;
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category)) { }
        public ElementCategoryFilter(ElementId categoryId) { _categoryId = categoryId; }
        public override bool PassesElement(Element element) { return element.Category != null && element.Category.Id == _categoryId; }
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;
        public LogicalOrFilter(IList<ElementFilter> filters) { _filters = filters.ToList(); }
        public override bool PassesElement(Element element) { return _filters.Any(f => f.PassesElement(element)); }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            _elements = document.AllElements;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter) { return Where(filter.PassesElement); }
        public FilteredElementCollector OfClass(Type type) { return WherePasses(new ElementClassFilter(type)); }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { return WherePasses(new ElementCategoryFilter(category)); }
        public FilteredElementCollector OfCategoryId(ElementId categoryId) { return WherePasses(new ElementCategoryFilter(categoryId)); }
        public FilteredElementCollector WhereElementIsElementType() { return Where(e => e is ElementType); }
        public FilteredElementCollector WhereElementIsNotElementType() { return Where(e => !(e is ElementType)); }

        /// <summary>
        /// A collector with no filter applied yields every element of the document here, whereas
        /// Revit throws an InvalidOperationException when an unfiltered collector is read.
        /// </summary>
        public IList<Element> ToElements() { return _elements.ToList(); }
        public ICollection<ElementId> ToElementIds() { return _elements.Select(e => e.Id).ToList(); }
        public Element FirstElement() { return _elements.FirstOrDefault(); }
        public int GetElementCount() { return _elements.Count(); }
        public IEnumerator<Element> GetElementIterator() { return GetEnumerator(); }
        public IEnumerator<Element> GetEnumerator() { return _elements.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            _elements = _elements.Where(predicate).ToList();
            return this;
        }
    }
}
