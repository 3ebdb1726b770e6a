/*
 * Holds one title-block plot template: block name, paper media name, plot window and rotation,
 * each stored as a plain get/set property. Clone copies all four values from another instance,
 * which lets PrintDwg hand out per-reference copies while keeping its shared templates.
 */
namespace BrisaVia
{
    /// <summary>
    /// 打印框对象.
    /// </summary>
    public class PrintFrame
    {
        /// <summary>
        /// 图框名称.
        /// </summary>
        private string bkName;

        /// <summary>
        /// 图幅名称.
        /// </summary>
        private string mediaName;

        /// <summary>
        /// 打印范围.
        /// </summary>
        private ZwSoft.ZwCAD.DatabaseServices.Extents2d printBound;

        /// <summary>
        /// 打印方向.
        /// </summary>
        private ZwSoft.ZwCAD.DatabaseServices.PlotRotation rotation;

        /// <summary>
        /// 图框名称.
        /// </summary>
        public string BKName
        {
            get { return this.bkName; }
            set { this.bkName = value; }
        }

        /// <summary>
        /// 图幅名称.
        /// </summary>
        public string MediaName
        {
            get { return this.mediaName; }
            set { this.mediaName = value; }
        }

        /// <summary>
        /// 打印范围.
        /// </summary>
        public ZwSoft.ZwCAD.DatabaseServices.Extents2d PrintBound
        {
            // Set for each matching block reference from that reference's bounding box; templates
            // built in the constructor start with the default value.
            get { return this.printBound; }
            set { this.printBound = value; }
        }

        /// <summary>
        /// 打印方向.
        /// </summary>
        public ZwSoft.ZwCAD.DatabaseServices.PlotRotation Rotation
        {
            get { return this.rotation; }
            set { this.rotation = value; }
        }

        /// <summary>
        /// 对象拷贝.
        /// </summary>
        public void Clone(PrintFrame obj)
        {
            // Copies into this existing instance instead of returning a new one, so the caller
            // creates the target first and then fills it.
            this.BKName = obj.BKName;
            this.MediaName = obj.MediaName;
            this.PrintBound = obj.PrintBound;
            this.Rotation = obj.Rotation;
        }
    }
}
