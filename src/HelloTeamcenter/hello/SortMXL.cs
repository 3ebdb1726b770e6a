/*
 * An IComparer that orders MXLClass items in ascending Index_num order.
 */
using System; 
using System.Collections.Generic; 
using Teamcenter.Soa.Client.Model; 
namespace HelloTeamcenter.hello 
{ 
    /// <summary> 
    /// 文件名：排序类(MXL) 
    /// 功能：排序重写类
    /// <see cref="HelloTeamcenter.hello.SortMXL">排序重写类</see> 
    /// </summary> 
    public class SortMXL : IComparer<MXLClass>
    {
          public int Compare(MXLClass one, MXLClass two)
           {
              // The sign of the result follows Index_num's own CompareTo.
              return one.Index_num.CompareTo(two.Index_num);
           }
    }
} 
