/*
 * Web API action filter that returns 404 Not Found instead of running the action when the request
 * headers identify a demo user; other requests continue normally.
 */
using DrasaRex;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

public class DemoUserNoActionFilterAttribute : ActionFilterAttribute
{
	public override void OnActionExecuting(HttpActionContext actionContext)
	{
		OmegaUserType dummy;
		string user = RalneZo.HttpRequestUser.GetHttpRequestUser(actionContext.Request.Headers, out dummy);
		if (dummy == OmegaUserType.DEMO_USER)
		{
			// Setting Response here stops the action from running.
			actionContext.Response = new HttpResponseMessage(HttpStatusCode.NotFound);
			return;
		}
		base.OnActionExecuting(actionContext);
	}
}
