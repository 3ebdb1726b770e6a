using System.Windows.Forms;

/// <summary>
/// A tree node of a dialog and the Teamcenter object it shows.
/// </summary>
public class ALLOBJECT
{
    public Teamcenter.Soa.Client.Model.Strong.WorkspaceObject workobject;
    public TreeNode treenode;
    public string name;
    public string uid;
}
