/*
 * Wraps two DataManagement service calls on the connection of the last Session created. One asks
 * the server for new item ids and initial revision ids for a given item type. The other creates
 * two forms, one for an item and one for its revision, in a single request. Neither method catches
 * service errors.
 */
using System;
using Teamcenter.ClientX;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Services.Strong.Core;

namespace Teamcenter.Hello
{
    /// <summary>
    /// Item ids and master forms for new items, through the DataManagement service.
    /// </summary>
    public class DataManagement
    {
        /// <summary>
        /// Sends one request asking for numberOfIds pairs of the given type, for example
        /// generateItemIds(1, "Item").
        /// </summary>
        public Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemIdsAndInitialRevisionIds[] generateItemIds(int numberOfIds, String type)
        {
            DataManagementService dmService = DataManagementService.getService(Session.getConnection());
            Teamcenter.Services.Strong.Core._2006_03.DataManagement.GenerateItemIdsAndInitialRevisionIdsProperties property = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.GenerateItemIdsAndInitialRevisionIdsProperties();
            property.Count = numberOfIds;
            property.ItemType = type;
            // Item is left null, so no existing item is given for the generated ids.
            property.Item = null;
            Teamcenter.Services.Strong.Core._2006_03.DataManagement.GenerateItemIdsAndInitialRevisionIdsResponse response =
                dmService.GenerateItemIdsAndInitialRevisionIds(new Teamcenter.Services.Strong.Core._2006_03.DataManagement.GenerateItemIdsAndInitialRevisionIdsProperties[] { property });
            // Only output entry 0 is returned, matching the single property sent.
            return (Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemIdsAndInitialRevisionIds[])response.OutputItemIdsAndInitialRevisionIds[0];
        }

        public ModelObject[] createForms(String itemId, String itemFormType, String revId, String revFormType, ModelObject parent, bool saveDB)
        {
            DataManagementService dmService = DataManagementService.getService(Session.getConnection());
            Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo itemForm = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo();
            // The client ids "1" and "2" tell the two forms in the request apart.
            itemForm.ClientId = "1";
            itemForm.Name = itemId;
            itemForm.FormType = itemFormType;
            itemForm.ParentObject = parent;
            itemForm.SaveDB = saveDB;
            Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo revForm = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo();
            revForm.ClientId = "2";
            // The revision form is named item id, slash, revision id, for example "000123/A".
            revForm.Name = itemId + "/" + revId;
            revForm.FormType = revFormType;
            revForm.ParentObject = parent;
            revForm.SaveDB = saveDB;
            Teamcenter.Services.Strong.Core._2007_01.DataManagement.CreateOrUpdateFormsResponse response =
                dmService.CreateOrUpdateForms(new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[] { itemForm, revForm });
            // The forms are copied out in the order the response lists them.
            ModelObject[] forms = new ModelObject[response.Outputs.Length];
            for (int i = 0; i < forms.Length; i++)
                forms[i] = response.Outputs[i].Form;
            return forms;
        }
    }
}
