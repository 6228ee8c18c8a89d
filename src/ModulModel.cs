/*
 * Holds one module that is found for a workstation: its number as text, its name, its kind from
 * the nested enum and whether it must start with admin rights.
 */
namespace X3000_ControlCenterCommon
{
    public class ModulModel
    {
        /// <summary>
        /// The tests compare these member names as text, so renaming one changes their expected
        /// strings.
        /// </summary>
        public enum Type
        {
            Zimmer,
            Kundendisplay,
            AuftragserfassungPreis,
            KundendisplayUSB,
            POS,
            Ga,
            GaomPos,
            Gaom,
            Hg,
            Sd,
            Display,
            Gv,
            GvBo,
            MobileInterface,
            Interfaces
        }

        /// <summary>
        /// In the tests, this is three digits such as 001, and it is empty for MobileInterface and
        /// Interfaces.
        /// </summary>
        public string WsNr { get; set; }
        public string ModulName { get; set; }
        public Type ModulTyp { get; set; }
        public bool RunAsAdmin { get; set; }
    }
}
