/*
 * Implements the request listener so that each service response prints its id, service and
 * operation, while requests print nothing.
 */
using System;
using Teamcenter.Soa.Client;

namespace Teamcenter.ClientX 
{
	public class AppXRequestListener : RequestListener
	{
		public void ServiceRequest(ServiceInfo info)
		{
		}

		public void ServiceResponse(ServiceInfo  info)
		{
			Console.WriteLine(info.Id + ": " + info.Service + "." + info.Operation);
		}
	}	
}
