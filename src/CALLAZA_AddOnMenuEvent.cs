/*
 * Enumerates the slots of an add-on menu entry and the add-on info kinds, each kind stored as its
 * letter's character code.
 */
using System.Resources;


namespace CALLAZA.REGPOKLADNA
{
    internal enum CALLAZA_e_MenuStruct
    {
        level = 0,
        type = 1,
        item = 2,
        txt = 3,
        info = 4,
        //**************
        img = 5,
        beforeitem = 6,
        modul = 7,
        submodul = 8,
        demo = 9,
        /// <summary>
        /// Equals the count of the ten slots above; raise it if a slot is added.
        /// </summary>
        length = 10
    }

    /// <summary>
    /// Add-On Info Menu
    /// </summary>
    enum CALLAZA_e_MenuInfo
    {
        Normal = 78,  // N
        Licence = 76,  // L
        Extended = 69,  // E
        LicenceExtended = 88,  // X
        Upgrade = 85       // U
    }
}
