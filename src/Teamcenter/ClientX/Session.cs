using System;
using Teamcenter.Soa.Client;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Services.Strong.Core;
using Teamcenter.Schemas.Soa._2006_03.Exceptions;

namespace Teamcenter.ClientX
{
	/// <summary>
	/// Holds the connection to the Teamcenter server: the last Session created is the one
	/// getConnection() returns.
	/// </summary>
	public class Session
	{
		private static Connection connection;

		public Session(String host)
		{
			connection = new Connection(host);
			connection.AddRequestListener(new AppXRequestListener());
			connection.ModelManager.AddChangeListener(new AppXUpdateObjectListener());
		}

		public static Connection getConnection()
		{
			return connection;
		}

		/// <summary>
		/// Logs in; returns the user, or null when the server refuses.
		/// </summary>
		public Teamcenter.Soa.Client.Model.Strong.User mylogin(String user, String password, String group, String role)
		{
			try
			{
				return SessionService.getService(connection).Login(user, password, group, role).User;
			}
			catch (ServiceException e)
			{
				Console.WriteLine(e.Message);
				return null;
			}
		}

		public static void printObjects(ModelObject[] objects)
		{
			if (objects == null)
				return;
			foreach (ModelObject obj in objects)
			{
				String objectString = "";
				try
				{
					objectString = obj.GetProperty("object_string").StringValue;
				}
				catch (Teamcenter.Soa.Exceptions.NotLoadedException) {}
				Console.WriteLine("    " + obj.Uid + " " + objectString);
			}
		}
	}
}
