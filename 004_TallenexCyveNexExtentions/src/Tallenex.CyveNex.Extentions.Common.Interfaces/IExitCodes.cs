namespace Tallenex.CyveNex.Extentions.Common.Interfaces
{
    /// <summary>
    /// A form that ends with an exit code telling its caller what to do next (adjust the view, refresh the data...).
    /// </summary>
    public interface IExitCodes
    {
    }
}
