/*
 * Declares a routed API controller under the Dashboard/ prefix that has no actions.
 */
using Microsoft.AspNetCore.Mvc;

namespace Dashboard.Backend.Controllers
{
    [Route("[controller]/")]
    [ApiController]
    public class DashboardController : ControllerBase
    {
        public DashboardController()
        {

        }

    }
}
