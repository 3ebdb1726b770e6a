/*
 * Holds a set of item and drawing attributes, each kept as a string behind plain get/set
 * properties that read and write the matching private field with no checks or conversion. Nothing
 * here parses or validates, so numeric-looking values such as weight, page number and total pages
 * stay text, and any caller needing numbers must convert them itself. Every field except the page
 * number starts as null until it is set.
 */
namespace HelloTeamcenter.hello
{
    public class BTLClass
    {
        public string Item_id
        {
            get { return item_id; }
            set { item_id = value; }
        }
        public string Item_name
        {
            get { return item_name; }
            set { item_name = value; }
        }
        public string Partnumber
        {
            get { return partnumber; }
            set { partnumber = value; }
        }
        public string Projectname
        {
            get { return projectname; }
            set { projectname = value; }
        }

        public string Proportion
        {
            get { return proportion; }
            set { proportion = value; }
        }

        public string Mapsheet
        {
            get { return mapsheet; }
            set { mapsheet = value; }
        }
        public string Item_revision_id
        {
            get { return item_revision_id; }
            set { item_revision_id = value; }
        }
        /// <summary>
        /// Stored as text, so an empty or non-numeric weight is accepted as is.
        /// </summary>
        public string Weight
        {
            get { return weight; }
            set { weight = value; }
        }
        public string Materialgrade
        {
            get { return materialgrade; }
            set { materialgrade = value; }
        }
        /// <summary>
        /// The total page count has no default, so it reads null until set, unlike Pagenumber,
        /// which reads "1"; no check ties the two together, so Pagenumber can exceed Allpage.
        /// </summary>
        public string Allpage
        {
            get { return allpage; }
            set { allpage = value; }
        }

        public string Pagenumber
        {
            get { return pagenumber; }
            set { pagenumber = value; }
        }
        public string ProductType
        {
            get { return productType; }
            set { productType = value; }
        }
        /// <summary>
        /// Defaults to "1" so a fresh instance reports page one without any setter call.
        /// </summary>
        private string pagenumber="1";//页码
        /// <summary>
        /// 物料编号
        /// </summary>
        private string item_id;
        /// <summary>
        /// 物料名称
        /// </summary>
        private string item_name;
        /// <summary>
        /// 计划号
        /// </summary>
        private string partnumber;
        /// <summary>
        /// 项目名称
        /// </summary>
        private string projectname;
        /// <summary>
        /// 比例
        /// </summary>
        private string proportion;

        /// <summary>
        /// 图幅
        /// </summary>
        private string mapsheet;
        /// <summary>
        /// 版本编号
        /// </summary>
        private string item_revision_id;
        /// <summary>
        /// 零件重量
        /// </summary>
        private string weight;
        /// <summary>
        /// 材料
        /// </summary>
        private string materialgrade;
        /// <summary>
        /// 总页数
        /// </summary>
        private string allpage;
        /// <summary>
        /// 产品型号
        /// </summary>
        private string productType;


    }
}
