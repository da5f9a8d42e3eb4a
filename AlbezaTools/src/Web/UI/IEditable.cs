/*
 * Declares a contract for objects that expose a boolean IsEditable flag, which callers can both
 * read and set.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Albeza.Tools.Web.UI
{
	public interface IEditable
    {
        bool IsEditable
        {
            get;
            set;
        }
    }
}
