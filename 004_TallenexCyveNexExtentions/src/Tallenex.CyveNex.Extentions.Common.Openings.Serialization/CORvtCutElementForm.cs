namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// The shape of a cut element or of its opening: rectangular or round (several names of each kept by the callers), or unknown.
    /// </summary>
    public enum CORvtCutElementForm
    {
        unknow = 0,
        NA = unknow,
        NotAvailable = unknow,
        NOTDEFINED = unknow,
        FORM_NO_DATA = unknow,
        X_Unknown = unknow,
        PartialRectangle = 1,
        Rectangular = PartialRectangle,
        rectangular = PartialRectangle,
        Rectangle = PartialRectangle,
        RECTANGLE = PartialRectangle,
        RECTANGULAR_FORM = PartialRectangle,
        Rect = PartialRectangle,
        square = PartialRectangle,
        PlanarFace = PartialRectangle,
        X_Rectangular = PartialRectangle,
        PartialCircle = 2,
        Round = PartialCircle,
        ROUND = PartialCircle,
        ROUND_FORM = PartialCircle,
        Circle = PartialCircle,
        Circular = PartialCircle,
        circular = PartialCircle,
        roundTube = PartialCircle,
        Pipe = PartialCircle,
        CylindricalFace = PartialCircle,
        X_Round = PartialCircle
    }
}
