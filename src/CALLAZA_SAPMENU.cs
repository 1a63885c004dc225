using CALLAZA.Base.Menu;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_SAPMENU : CALLAZA_Menu
    {
        public string CALLAZA_p_KodCiselnika { get; set; }
    }
}
