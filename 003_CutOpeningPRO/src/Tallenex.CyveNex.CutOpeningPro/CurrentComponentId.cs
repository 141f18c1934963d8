namespace Tallenex.CyveNex.CutOpeningPro
{
    /// <summary>
    /// The id of this add-in among the components of its product package.
    /// </summary>
    class CurrentComponentId
    {
        public const string Id = "CutOpeningPro";
    }
}
