namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>The common menu commands as the interference (insert / modify openings) form has them before its own controller is set.</summary>
    public class Modify2CommonCommandsForInterference : Modify2CommonCommandsCntroller
    {
    }
}
