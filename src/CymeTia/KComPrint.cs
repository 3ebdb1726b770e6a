/*
 * Describes a printable frame as a plain data holder and offers a comparer that matches frames by
 * name. PrintFrame keeps its values in backing fields behind get/set properties, and Clone copies
 * most of them from another instance; FrameCompare reads only BKName.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using System.Collections;

namespace CymeTia
{
    public class FrameCompare : IComparer
    {
        /// <summary>
        /// Returns 0 when both BKName values match ignoring case and -1 otherwise, never a positive
        /// value, so it answers only whether two frames share a name; an argument that is not a
        /// PrintFrame becomes null through the as cast and the property access then throws.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            if (String.Compare((x as PrintFrame).BKName, (y as PrintFrame).BKName, true) == 0)
            {
                return 0;
            }
            else
                return -1;
        }
    }

    /// <summary>
    /// 打印幅面类
    /// </summary>
    public class PrintFrame
    {
        string m_BKName;
        string m_MediaName;
        Extents2d m_PrintBound;
        PlotRotation m_Rotation;

        #region 属性定义

        /// <summary>
        /// 幅面名称
        /// </summary>
        public string BKName
        {
            get { return m_BKName; }
            set { m_BKName = value; }
        }
        /// <summary>
        /// 打印机名称
        /// </summary>
        public string MediaName
        {
            get { return m_MediaName; }
            set { m_MediaName = value; }
        }
        /// <summary>
        /// 图幅打印区域
        /// </summary>
        public Extents2d PrintBound
        {
            get { return m_PrintBound; }
            set { m_PrintBound = value; }
        }
        /// <summary>
        /// 图幅打印方向
        /// </summary>
        public PlotRotation Rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }

        /// <summary>
        /// Copies from obj into this instance, overwriting name, media, bound, rotation and BlockF;
        /// _X and _Y keep their current values.
        /// </summary>
        public void Clone(PrintFrame obj)
        {
            this.BKName = obj.BKName;
            this.MediaName = obj.MediaName;
            this.PrintBound = obj.PrintBound;
            this.Rotation = obj.Rotation;
            this.BlockF = obj.BlockF;
        }

        string m_BlockF;

        public string BlockF
        {
            get { return m_BlockF; }
            set { m_BlockF = value; }
        }

        double m_X;

        public double _X
        {
            get { return m_X; }
            set { m_X = value; }
        }

        double m_Y;

        public double _Y
        {
            get { return m_Y; }
            set { m_Y = value; }
        }

        #endregion
    }
}
