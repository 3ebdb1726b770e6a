/*
 * Orders OriginMXL rows for sorting by the integer in their 序号 entry, ascending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Interop;
using ZwSoft.ZwCAD.Interop.Common;

namespace HelloTeamcenter.hello
{
    //比较实现
    public class SortMXL1 : IComparer<OriginMXL>
    {
        
        public int Compare(OriginMXL one, OriginMXL two)
        {

            // Comparing parsed integers puts "2" before "10", which string order would reverse; a
            // non-integer 序号 throws FormatException.
            return Convert.ToInt32(one.Mxldatatable["序号"].ToString()).CompareTo(Convert.ToInt32(two.Mxldatatable["序号"].ToString()));
        }

    }

}
