/*
 * MXLClass is a plain record for one bill-of-materials row: every value is a string passed through
 * unchecked getters and setters, except the integer Index_num. Nothing converts between Index and
 * Index_num, so callers must set both themselves when rows need a numeric order.
 */
using System;

namespace HelloTeamcenter.hello
{
    public class MXLClass
    {
        // 序号
        private string index;
        // 物料编码
        private string item_id;
        // 零件号
        private string partnumber;
        //名称
        private string name;
        //描述
        private string object_desc;
        // 数量
        private string count;
        // 材料
        private string material;
        // 总面积/重量
        private string tolweight;
        // 单重
        private string perweight;
        // 备注
        private string memo;
        // 对象类型
        private string itemtype;
        // 序号用于排序
        private Int32 index_num;
        //产品类型
        private string producttype;
        /// <summary>
        /// Index is text, so ordering rows by it would put "10" before "2" under ordinal
        /// comparison; Index_num carries the numeric order instead.
        /// </summary>
        public string Index
        {
            get { return index; }
            set { index = value; }
        }

        public string Item_id
        {
            get { return item_id; }
            set { item_id = value; }
        }

        public string Partnumber
        {
            get { return partnumber; }
            set { partnumber = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Object_desc
        {
            get { return object_desc; }
            set { object_desc = value; }
        }

        /// <summary>
        /// Count, Tolweight and Perweight all hold quantities as strings, so any arithmetic needs
        /// parsing by the caller, and empty or non-numeric values are accepted here.
        /// </summary>
        public string Count
        {
            get { return count; }
            set { count = value; }
        }

        public string Material
        {
            get { return material; }
            set { material = value; }
        }

        public string Tolweight
        {
            get { return tolweight; }
            set { tolweight = value; }
        }

        public string Perweight
        {
            get { return perweight; }
            set { perweight = value; }
        }

        public string Memo
        {
            get { return memo; }
            set { memo = value; }
        }

        public string Itemtype
        {
            get { return itemtype; }
            set { itemtype = value; }
        }

        /// <summary>
        /// Index_num defaults to 0 when never set, which cannot be told apart from an explicit
        /// index of 0.
        /// </summary>
        public int Index_num
        {
            get { return index_num; }
            set { index_num = value; }
        }

        public string Producttype
        {
            get { return producttype; }
            set { producttype = value; }
        }

    }
}
