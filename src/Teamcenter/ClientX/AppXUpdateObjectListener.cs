/*
 * Reports objects updated in the client data model by printing a header, then one line per object
 * with its uid, runtime type name and, for workspace objects, display text.
 */
using System;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Soa.Exceptions;

namespace Teamcenter.ClientX 
{
	public class AppXUpdateObjectListener : ChangeListener
	{
		public void ModelObjectChange(ModelObject[] objects)
		{
			// An empty batch prints nothing, not even the header.
			if (objects.Length == 0)
				return;
			
			Console.WriteLine();
			Console.WriteLine("Modified Objects handled in com.teamcenter.clientx.AppXUpdateObjectListener.modelObjectChange");
			Console.WriteLine("The following objects have been updated in the client data model:");

			for (int i = 0; i < objects.Length; ++i)
			{
				String uid = objects[i].Uid;
				String type = objects[i].GetType().Name;
				// Stays empty for other types, or when the property isn't loaded, so the line ends
				// with a trailing space.
				String objectString = "";
				// Workspace objects, of whatever subtype, print with their display text.
				if (objects[i] is Teamcenter.Soa.Client.Model.Strong.WorkspaceObject)
				{
					ModelObject wo = (ModelObject)objects[i];
					try
					{
						objectString = wo.GetProperty("object_string").StringValue;
					}
					catch (NotLoadedException) {}
				}
				Console.WriteLine("    " + uid + " " + type + " " + objectString);
			}
		}
	}	
}
