/*
 * Holds one row of a bill-of-materials detail table as strings behind pass-through properties, and
 * formats part of that row into one line of text. All fields start as null.
 */
using System;

namespace HelloTeamcenter.hello
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal and visible only within its
    /// own assembly.
    /// </summary>
    class BomMsgBean
    {
        /// <summary>
        /// 序号
        /// </summary>
        private string index;

        /// <summary>
        /// 明细表代号
        /// </summary>
        private string codeNo;

        /// <summary>
        /// 明细表名称
        /// </summary>
        private string name;

        /// <summary>
        /// 明细表数量
        /// </summary>
        private string quantity;

        /// <summary>
        /// 明细表材料
        /// </summary>
        private string material;

        /// <summary>
        /// 明细表备注
        /// </summary>
        private string note;

        /// <summary>
        /// Neither this field nor zongzhong appears in toString, so values set through Zhongliang
        /// or Zongzhong never show in that text.
        /// </summary>
        private string zhongliang;

        public string Zongzhong
        {
            get { return zongzhong; }
            set { zongzhong = value; }
        }
        public string Zhongliang
        {
            get { return zhongliang; }
            set { zhongliang = value; }
        }

        private string zongzhong;



        public string Index
        {
            get { return index; }
            set { index = value; }
        }

        public string CodeNo
        {
            get { return codeNo; }
            set { codeNo = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        public string Material
        {
            get { return material; }
            set { material = value; }
        }

        public string Note
        {
            get { return note; }
            set { note = value; }
        }

        /// <summary>
        /// Builds a pipe-separated line ending in a newline; with index "1", codeNo "A" and the
        /// rest unset it gives "index =1 | codeNo=A | name= | quantity= | material= | note=" plus
        /// "\n", since concatenating a null string adds nothing. The lowercase name means this does
        /// not override Object.ToString.
        /// </summary>
        public string toString()
        {
            return "index =" + index + " | codeNo=" + codeNo + " | name=" + name + " | quantity=" + quantity + " | material=" + material + " | note=" + note + "\n";
        }
    }


}
