/*
 * ItemMsgBean holds an item id and a revision as two plain strings with no checks, and both start
 * out null.
 */
namespace HelloTeamcenter.hello
{
    class ItemMsgBean
    {
        private string itemId;
        private string itemRev;

        public string ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        public string ItemRev
        {
            get { return itemRev; }
            set { itemRev = value; }
        }


    }
}
