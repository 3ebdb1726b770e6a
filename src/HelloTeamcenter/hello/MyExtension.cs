/*
 * ZwCAD calls Initialize when this assembly loads and Terminate when it unloads; here both bodies
 * do nothing.
 */
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace HelloTeamcenter.hello
{
    class MyExtension : IExtensionApplication
    {
        #region IExtensionApplication 成员

        public void Initialize()
        {

        }

        public void Terminate()
        {

        }

        #endregion
    }
}
