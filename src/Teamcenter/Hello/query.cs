using System;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Soa.Client.Model.Strong;
using Teamcenter.Services.Strong.Query;
using Teamcenter.Services.Strong.Cad;
using Teamcenter.Services.Strong.Cad._2008_06.StructureManagement;
using Teamcenter.Schemas.Soa._2006_03.Exceptions;
using Teamcenter.ClientX;

using Teamcenter.Soa.Client;
using Teamcenter.Services.Strong.Core;
using Teamcenter.Soa.Common;

  
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;

namespace Teamcenter.Hello
{
    public class Query
    {
        /// <summary>
        /// Set once, when the class is first used, from the document active at that time. Messages
        /// keep going to that editor even if another document becomes active. An active document
        /// must exist at first use or the type fails to initialize.
        /// </summary>
        public static Editor ed1 = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// Find a saved query that looks for an Item Revision.
        /// </summary>
        /// <returns>
        /// ModelObject
        /// </returns>
        public static ModelObject queryItemRevByID(String itemId, String revId)
        {
            //The saved query to find an Item Rev.
            ImanQuery itemRevQuery = null;

            //The returned ItemRev
            ModelObject itemRev = null;

            //The results from executing the query.
            ModelObject[] foundObjects = null;

            //Get the service stubs.
            SavedQueryService queryService = SavedQueryService.getService(Session.getConnection());

            try
            {
                //Find the Saved Query to execute.
                Services.Strong.Query._2006_03.SavedQuery.GetSavedQueriesResponse response = queryService.GetSavedQueries();

                // An empty list is reported and null is returned.
                if (response.Queries.Length == 0)
                {
                    ed1.WriteMessage("There are no saved queries in the system.");
                    return null;
                }

                //Look for the 'DradevikItemRevQuery' query.
                for (int inx = 0; inx < response.Queries.Length; inx++)
                {
                    // The name match is case-sensitive and the first hit wins.
                    if (response.Queries[inx].Name.Equals("DradevikItemRevQuery"))
                    {
                        itemRevQuery = response.Queries[inx].Query;
                        break;
                    }
                }
            }
            catch (ServiceException e)
            {
                // Service failures are reported in the editor and end with null rather than an
                // exception.
                ed1.WriteMessage("GetSavedQueries service request failed.");
                ed1.WriteMessage(e.Message);
                return null;
            }

            //If you did not find the DradevikItemRevQuery, error out.
            if (itemRevQuery == null)
            {
                ed1.WriteMessage("There is not an 'DradevikItemRevQuery' query.");
                return null;
            }

            foundObjects = execute(queryService, itemRevQuery, new String[] { "Item ID", "Revision" }, new String[] { itemId, revId });
            if (foundObjects.Length > 0)
                itemRev = foundObjects[0];
            return itemRev;
        }
        //====================================================================================
        /// <summary>
        /// Find a saved query that looks for an Item.
        /// </summary>
        /// <returns>
        /// ModelObject
        /// </returns>
        public static ModelObject queryItemByID(String itemId)
        {
            //The saved query to find an Item.
            ImanQuery itemQuery = null;

            //The returned item
            ModelObject item = null;

            //The results from executing the query.
            ModelObject[] foundObjects = null;

            //Get the service stubs.
            SavedQueryService queryService = SavedQueryService.getService(Session.getConnection());

            try
            {
                //Find the Saved Query to execute.
                Services.Strong.Query._2006_03.SavedQuery.GetSavedQueriesResponse response = queryService.GetSavedQueries();

                // An empty list is reported and null is returned.
                if (response.Queries.Length == 0)
                {
                    ed1.WriteMessage("There are no saved queries in the system.");
                    return null;
                }

                //Look for the 'DradevikItemQuery' query.
                for (int inx = 0; inx < response.Queries.Length; inx++)
                {
                    // The name match is case-sensitive and the first hit wins.
                    if (response.Queries[inx].Name.Equals("DradevikItemQuery"))
                    {
                        itemQuery = response.Queries[inx].Query;
                        break;
                    }
                }
            }
            catch (ServiceException e)
            {
                // Service failures are reported in the editor and end with null rather than an
                // exception.
                ed1.WriteMessage("GetSavedQueries service request failed.");
                ed1.WriteMessage(e.Message);
                return null;
            }

            //If you did not find the DradevikItemQuery, error out.
            if (itemQuery == null)
            {
                ed1.WriteMessage("There is not an 'DradevikItemQuery' query.");
                return null;
            }

            foundObjects = execute(queryService, itemQuery, new String[] { "Item ID" }, new String[] { itemId });
            if (foundObjects.Length > 0)
                item = foundObjects[0];
            return item;
        }

        /// <summary>
        /// Executes a saved query with the given entries and values; returns the objects found.
        /// </summary>
        private static ModelObject[] execute(SavedQueryService queryService, ImanQuery query, String[] entries, String[] values)
        {
            Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[] inputs = new Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[1];
            inputs[0] = new Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput();
            inputs[0].Query = query;
            inputs[0].MaxNumToReturn = 25;
            inputs[0].LimitListCount = 0;
            inputs[0].LimitList = new ModelObject[0];
            inputs[0].Entries = entries;
            inputs[0].Values = values;
            inputs[0].MaxNumToInflate = 25;
            return queryService.ExecuteSavedQueries(inputs).ArrayOfResults[0].Objects;
        }

        /// <summary>
        /// Find a saved query that looks for an Item Name and display the query results.
        /// </summary>
        /// <returns>
        /// void
        /// </returns>
        public void queryItems()
        {
            // This method is an instance method, unlike the two lookups above, and writes most of
            // its output to the console.
            ImanQuery itemNameQuery = null;

            //Get the service stubs.
            SavedQueryService queryService = SavedQueryService.getService(Session.getConnection());
            try
            {
            
                Services.Strong.Query._2006_03.SavedQuery.GetSavedQueriesResponse response = queryService.GetSavedQueries();

                if (response.Queries.Length == 0)
                {
                    System.Console.Out.WriteLine("There are no saved queries in the system.");
                    return;
                }
                for (int inx = 0; inx < response.Queries.Length; inx++)
                {
                    // The name match is case-sensitive and the first hit wins.
                    if (response.Queries[inx].Name.Equals("Item Name"))
                    {
                        itemNameQuery = response.Queries[inx].Query;
                        break;
                    }
                }
            }
            catch (ServiceException se)
            {
                System.Console.Out.WriteLine("GetSavedQueries service request failed.");
                System.Console.Out.WriteLine(se.Message);
                return;
            }

            //If you did not find the 'Item Name' query, report an error.
            if (itemNameQuery == null)
            {
                ed1.WriteMessage("There is not an 'Item Name' query.");
                return;
            }

            try
            {
                //Query data
                Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[] inputs = new Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[1];
                inputs[0] = new Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput();
                inputs[0].Query = itemNameQuery;
                // Returns at most 25 objects and inflates at most 25.
                inputs[0].MaxNumToReturn = 25;
                inputs[0].LimitListCount = 0;
                // An empty list with a count of 0 applies no limit list.
                inputs[0].LimitList = new ModelObject[0];
                // Entries and Values are paired by index: "Item Name" gets the wildcard "*", which
                // matches every name.
                inputs[0].Entries = new String[] { "Item Name" };
                inputs[0].Values = new String[1];
                inputs[0].Values[0] = "*";
                inputs[0].MaxNumToInflate = 25;

                Services.Strong.Query._2007_06.SavedQuery.ExecuteSavedQueriesResponse results = queryService.ExecuteSavedQueries(inputs);

                // Index 0 is valid because exactly one input was sent.
                Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults result = results.ArrayOfResults[0];

                System.Console.Out.WriteLine("");
                System.Console.Out.WriteLine("Found Items:");
                Session.printObjects(result.Objects); 
            }
            catch (ServiceException se)
            {
                System.Console.Out.WriteLine("ExecuteSavedQuery service request failed.");
                System.Console.Out.WriteLine(se.Message);
                return;
            }
        }
    }
}
