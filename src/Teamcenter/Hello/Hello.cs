/*
 * Connects ZwCAD drawings to a Teamcenter server through its SOA services, exposed as editor
 * commands. The commands log in, open a dataset's file, and save title-block and detail-row data
 * as items, revisions, master forms and BOM lines. Others upload a plotted PDF, or pull Teamcenter
 * values back into the title block or the BOM table. Static fields carry state between commands
 * and form click handlers: loginuser marks a live login, xmlpath (set only by login) feeds every
 * OriginReadXml reader, and puidList and pathType are filled from files in the TEMP folder. Most
 * commands call login() when loginuser is null, which only shows a modeless form, so their own
 * work runs on a later invocation.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using S8.Services.Strong.Bypass;

using Teamcenter.Soa.Client;
using Teamcenter.Services.Strong.Core;
using Teamcenter.Services.Strong.Core._2007_01.DataManagement;
using Teamcenter.Services.Strong.Core._2007_06.DataManagement;
using Teamcenter.Services.Strong.Query._2007_06.SavedQuery;

using Teamcenter.Soa.Client.Model.Strong;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Soa.Exceptions;
using form = HelloTeamcenter.form;
using Teamcenter.ClientX;

using ApplicationServices = ZwSoft.ZwCAD.ApplicationServices;
using HelloTeamcenter.hello;
using Teamcenter.Services.Strong.Cad;
using Teamcenter.Services.Strong.Core._2006_03.Reservation;
using Teamcenter.Services.Strong.Cad._2007_01.StructureManagement;
using DocumentLock = ZwSoft.ZwCAD.ApplicationServices.DocumentLock;
using CymeTia;


namespace Teamcenter.Hello
{

    /// <summary>
    /// Each method marked CommandMethod becomes a ZwCAD command. Initialize and Terminate are
    /// empty, so nothing is prepared at load. Every command builds what it needs and relies on the
    /// static fields below for anything shared with other commands and with form click handlers.
    /// </summary>
    public class Hello : ZwSoft.ZwCAD.Runtime.IExtensionApplication
    {
        private bool islogin = false;
        /// <summary>
        /// Consumed by the next open in openbutton1_Click. It is set to false when the user accepts
        /// a read-only open, turned into the read-only argument of DocumentCollection.Open, and put
        /// back to true right after, so only that one open is read-only.
        /// </summary>
        private bool hasRight=true;
        /// <summary>
        /// Set to true by commands that find loginuser already present, and cleared by LOGOUT;
        /// login() never sets it. A command that had to call login() therefore skips its main work
        /// on that run, and the user has to run it again after the login form succeeds.
        /// </summary>
        private bool hadlogin = false;
        /// <summary>
        /// Assigned only in login(), from the AppDomain base directory. Every OriginReadXml reader
        /// and the Search and SaveToTC forms receive it, so commands run before any LOGIN in this
        /// process pass the initial value.
        /// </summary>
        private static string xmlpath = "";
        public Hello()
		{
		}

        /// <summary>
        /// User returned by the last successful login, shared by all instances. Null means not
        /// logged in, and LOGOUT clears it. savePDFToTC compares its Uid with the checked-out user
        /// of an existing PDF dataset.
        /// </summary>
        private static Teamcenter.Soa.Client.Model.Strong.User loginuser = null;
        /// <summary>
        /// Each form field is replaced with a new form every time its command runs. The click
        /// handlers read controls and lists from whatever instance the field holds at click time,
        /// so a handler always sees the most recently opened form of its kind.
        /// </summary>
        HelloTeamcenter.form.Login loginfrom;
        HelloTeamcenter.form.OpenFromTC openfrom;
        HelloTeamcenter.form.Search searchfrom;
        HelloTeamcenter.form.SaveToTC savefrom;
        /// <summary>
        /// Shared editor, reassigned to the active document's editor by getFilePuid, setPathType,
        /// login and insertBomMXL. getItemInfo writes its error message through it without
        /// assigning it first.
        /// </summary>
        private static ZwSoft.ZwCAD.EditorInput.Editor ed;
        /// <summary>
        /// Document that was active when LOGIN ran. It is handed to the login, open, search and
        /// save forms, so they keep that document even if another drawing is active when they are
        /// used.
        /// </summary>
        private static ApplicationServices.Document appodc ;
        private static ApplicationServices.DocumentCollection acdocmgr;
        /// <summary>
        /// Replaced with a new Session on every click of the login button, using the address typed
        /// in the form. The service calls elsewhere obtain their connection from the static
        /// Session.getConnection().
        /// </summary>
        private static Session session = null;
        /// <summary>
        /// Filled by getItemInfo from the id|rev line of open_cad_info.txt in the TEMP folder. It
        /// keeps its previous value when that file is missing or its line does not split into
        /// exactly two parts.
        /// </summary>
        private static ItemMsgBean itemBean = null;


        /// <summary>
        /// These five copies of the login form's fields are written only after mylogin returns a
        /// user, so a failed attempt leaves the values of the previous successful login in place.
        /// </summary>
        private string serveraddress;
        private string username;
        private string password;
        private string usergroup;
        private string userrole;


        private static OriginItemType originitemtype;

        /// <summary>
        /// Maps a document's full name to the first line of TEMP\dwg_type.txt, and is filled by
        /// SET_PATH_TYPE. It is created on first use; a second call for the same document replaces
        /// the entry instead of adding one.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> pathType;
        /// <summary>
        /// Distinct first lines of the files consumed by getFilePuid. updateFromTc splits each
        /// entry on '|': for a two-part entry the first part is a fragment of a document path and
        /// the second an item id. The list grows across calls and nothing here clears it.
        /// </summary>
        public static System.Collections.Generic.List<string> puidList;

        /// <summary>
        /// Reads every file in the TEMP subfolder named after today's date and adds each file's
        /// first line to puidList when it is not already there. Each file is deleted after reading,
        /// so it is consumed once. The folder name joins year, month and day without zero padding:
        /// month 3, day 5 of year Y gives TEMP\Y-3-5, and a zero-padded folder name does not match.
        /// </summary>
        public void getFilePuid(){
            ApplicationServices.Document document1 =ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            document1.ToString();
            ed=document1.Editor;
            if (puidList == null)
            {
                puidList = new System.Collections.Generic.List<string>();    
            }
            
            DateTime now = System.DateTime.Now;
            string path = System.Environment.GetEnvironmentVariable("TEMP");
            // TEMP can be unset. GetEnvironmentVariable then returns null and the whole scan is
            // skipped without any message.
            if (null != path)
            {
                string dirPath = path + "\\" + now.Year + "-" + now.Month + "-" + now.Day;
                if (Directory.Exists(dirPath))
                {
                    ed.WriteMessage("存在" + dirPath);
                    DirectoryInfo TheFolder = new DirectoryInfo(dirPath);
                    FileInfo[] fileInfos = TheFolder.GetFiles();
                    if (null != fileInfos)
                    {
                        ed.WriteMessage("文件个数="+fileInfos.Length);
                        foreach(FileInfo fi in fileInfos){
                            // The last argument lets a byte-order mark override the UTF-8 default.
                            // Only the first line matters. For an empty file ReadLine returns
                            // null, and that null is what gets stored, at most once.
                            StreamReader sr= new StreamReader(fi.FullName, Encoding.GetEncoding("UTF-8"), true);
                            string msg = sr.ReadLine();  //读取语句
                            // Contains keeps puidList free of duplicates, so the same line
                            // arriving in several files, or on later calls, is recorded only once.
                            if(!puidList.Contains(msg)){
                                puidList.Add(msg);
                                ed.WriteMessage("" + puidList.Count);
                                ed.WriteMessage("不包含 "+msg);
                            }else{
                                 ed.WriteMessage("" + puidList.Count);
                                 ed.WriteMessage("包含 "+msg);
                            }
                            sr.Close();
                            // The reader is closed before deleting because an open StreamReader
                            // keeps the file handle, and File.Delete throws on a file that is
                            // still in use.
                            File.Delete(fi.FullName);
                        }
                    }
                    else
                    {
                        ed.WriteMessage("文件个数NULL");
                    }
                }
                else{
                     ed.WriteMessage("存在" + dirPath);
                }
            }
        }

        /// <summary>
        /// No work is done at load time; everything, including the Teamcenter session, is created
        /// by the commands themselves.
        /// </summary>
        public void Initialize()
		{
			return;
        }

        /// <summary>
        /// Nothing is released on unload; ending the server session is left to the LOGOUT command.
        /// </summary>
        public void Terminate()
        {
            return;
        }

        /// <summary>
        /// SET_PATH_TYPE: if TEMP\dwg_type.txt exists, its first line is stored in pathType under
        /// the active document's full name and the file is deleted. Each file written there tags
        /// exactly the document that is active when the command runs. Without the file the command
        /// prints nothing and changes nothing.
        /// </summary>
        [CommandMethod("SET_PATH_TYPE")]
        public void setPathType()
        {
            if (pathType == null)
            {
                pathType = new System.Collections.Generic.Dictionary<string, string>();
            }

            string path = System.Environment.GetEnvironmentVariable("TEMP").ToString();
            string file_type = path + "\\dwg_type.txt";
            if(System.IO.File.Exists(file_type)){
                ApplicationServices.Document document1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                document1.ToString();
                ed = document1.Editor;
                ed.WriteMessage("NAME =" +document1.Name);
                // The false argument turns off byte-order-mark detection, so the file is decoded
                // with StreamReader's default UTF-8 encoding whatever mark it starts with.
                StreamReader sr = new StreamReader(file_type, false);
                string type = sr.ReadLine();
                ed.WriteMessage("Type Count =" + pathType.Count);
                // The indexer adds a new key or overwrites the old value. Running the command
                // twice for one document keeps only the later type, where Add would throw on the
                // repeated key.
                pathType[document1.Name] = type;
                ed.WriteMessage("Type Count ="+ pathType.Count);
                sr.Close();
                // Deleting the file after reading keeps a stale type from being applied to the
                // next document that runs this command.
                File.Delete(file_type);
            }

        
        }

        /// <summary>
        /// LOGIN: builds a fresh login form, wires its two buttons, shows it modelessly and returns
        /// at once. The actual sign-in happens later in loginbutton1_Click. This is also the only
        /// place xmlpath is assigned, so every command that reads XML depends on LOGIN having run.
        /// </summary>
        [CommandMethod("LOGIN")]

        public void login()
        {
            appodc = ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            acdocmgr = ApplicationServices.Application.DocumentManager;
            ed = appodc.Editor;
            ed.WriteMessage("==========login==========\n");
            // ApplicationBase is the base directory of the host process's AppDomain. It becomes
            // xmlpath for all the XML readers used by the save, update and BOM commands.
            xmlpath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            ed.WriteMessage("当前工作路径:" + xmlpath + "\n");

            loginfrom = new form.Login();
            loginfrom.appodc = Hello.appodc;
            // Handlers are attached to this new form's buttons. They read their inputs from the
            // loginfrom field rather than from the sender, so they always act on the most recent
            // login form.
            loginfrom.button1.Click += new EventHandler(loginbutton1_Click);
            loginfrom.button2.Click += new EventHandler(loginbutton2_Click);
            loginfrom.Activate();
            // Show is modeless: login() returns before the user types anything, so callers cannot
            // expect loginuser to be set when it returns.
            loginfrom.Show();
     
        }
   
        /// <summary>
        /// OK button of the login form: reads address, user, password, group and role, opens a new
        /// Session on that address and calls mylogin. A non-null user counts as success: the values
        /// are cached, the user is published to OriginTool.Loginuser, the form is hidden and
        /// TEMP\login.ini is rewritten. Otherwise a message is shown and the form is disposed.
        /// </summary>
        private void loginbutton1_Click(object sender, EventArgs e)
        {
            loginfrom.m_WebAddress = loginfrom.textBox1.Text.ToString();
            loginfrom.username = loginfrom.textBox2.Text.ToString();
            loginfrom.password = loginfrom.textBox3.Text.ToString();
            loginfrom.usergroup = loginfrom.textBox4.Text.ToString();
            loginfrom.userrole = loginfrom.textBox5.Text.ToString();

	    
            // The new Session is stored before the login attempt, so even a failed attempt
            // replaces the session object held by the static field.
            session = new Session(loginfrom.m_WebAddress);
            


	    loginuser=session.mylogin(loginfrom.username,loginfrom.password,loginfrom.usergroup,loginfrom.userrole);
	    
            if(loginuser!=null){
                serveraddress=loginfrom.m_WebAddress;
                username=loginfrom.username;
                password=loginfrom.password;
                usergroup=loginfrom.usergroup;
                userrole= loginfrom.userrole;
                // OriginTool keeps its own static copy of the user. Assigning it here on success
                // means the OriginTool helpers used by the other commands see the same user as
                // loginuser.
                OriginTool.Loginuser=loginuser;
                
                ed.WriteMessage("登录成功\n");
                islogin = true;
                string path = System.Environment.GetEnvironmentVariable("TEMP").ToString();
                string login_ini = path + "\\login.ini";
            
                loginfrom.Hide();
                // Both branches write the same single line. StreamWriter with append false creates
                // or truncates the file anyway, so the existence test only changes how the file is
                // opened. The password slot stays empty: address A, user u, group g and role r
                // give 'A|u||g|r||', which is seven fields when split on '|'.
                if(File.Exists(login_ini)){
                    StreamWriter myfile = new StreamWriter(login_ini, false);
                    myfile.WriteLine(loginfrom.m_WebAddress+"|"+loginfrom.username+"|"+
                        "|"+loginfrom.usergroup+"|"+loginfrom.userrole+"||");
                    myfile.Close();

                }else{
                    FileStream myfs = new FileStream(login_ini,FileMode.Create,FileAccess.Write);    
                    StreamWriter myfile = new StreamWriter(myfs);
                    myfile.WriteLine(loginfrom.m_WebAddress+"|"+loginfrom.username+"|"+
                        "|"+loginfrom.usergroup+"|"+loginfrom.userrole+"||");
                    myfile.Close();
                    myfs.Close();
                }
                
                OriginTool ot=new OriginTool();
            }else{
                // On failure the form is disposed rather than hidden, so trying again needs a new
                // LOGIN command. The new Session created above stays in place.
                MessageBox.Show("对不起，登录失败，请确认");
                loginfrom.Dispose();
            }
            ed.WriteMessage("\n");
        }

        /// <summary>
        /// Cancel hides and disposes the form without touching loginuser or the session, so an
        /// existing login survives.
        /// </summary>
        private void loginbutton2_Click(object sender, EventArgs e)
        {
            loginfrom.Hide();
            loginfrom.Dispose();
        }


        /// <summary>
        /// OPEN_FROM_TC: with a live login it opens the OpenFromTC form for the current user and
        /// the LOGIN document. Otherwise it calls login(), which only shows the login form, and the
        /// open form appears on a later run once hadlogin is true.
        /// </summary>
        [CommandMethod("OPEN_FROM_TC")]
        public void openformtc(){
            if(loginuser!=null){
                hadlogin=true;
            }else
                login();

            
            

            if (hadlogin)
            {
                openfrom = new HelloTeamcenter.form.OpenFromTC();
                openfrom.appodc = Hello.appodc;
                openfrom.user = loginuser;
                // button1 opens the selected dataset and button2 switches to the search form. Both
                // handlers use the openfrom field, which points at this form until the next
                // OPEN_FROM_TC.
                openfrom.button1.Click += new EventHandler(openbutton1_Click);
                openfrom.button2.Click += new EventHandler(openbutton2_Click);
                openfrom.Activate();
       
                openfrom.Show();
            }
        }

        /// <summary>
        /// Open button: finds the ALLOBJECT whose tree node is the selected node and asks for
        /// confirmation. It then loads the dataset's modifiable and checkout state, optionally
        /// checks it out, and downloads its first file into the client cache. That file is copied
        /// to TEMP under its original name and opened in ZwCAD, read-only when the user lacks write
        /// access and chose to continue.
        /// </summary>
        private void openbutton1_Click(object sender, EventArgs e){

            DataManagementService dmService = DataManagementService.getService( Session.getConnection());
            Reservation rService = ReservationService.getService(Session.getConnection());
            ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            TreeNode node = openfrom.treeView1.SelectedNode;


            #region 根据类别找到单个DataSet

            // Only a node whose selected image index is 0 is accepted. Any other index gets the
            // 'select the correct dataset type' message instead.
            if (node.SelectedImageIndex == 0)
            {
                System.Collections.Generic.List<ALLOBJECT> datasetlist = openfrom.datasetlist;
                foreach (ALLOBJECT temp in datasetlist)
                {
                    // TreeNode does not override Equals, so this is a reference comparison that
                    // picks the list entry created for exactly this node.
                    if (temp.treenode.Equals(node))
                    {
                        openfrom.textBox1.Text = temp.name;


                        DialogResult result =MessageBox.Show("您是否确定打开该图纸？","提示",MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        // DialogResult.None is treated like No, so dismissing the box without an
                        // answer also cancels the open.
                        if (result == DialogResult.No|| result == DialogResult.None)
                        {
                            return;
                        }


                        Dataset dataset = temp.workobject as Dataset;

                        ModelObject[] modelobjects = new ModelObject[]{dataset};
                        string[] attr = { "is_modifiable", "checked_out", "ref_list" };

                        // RefreshObjects pulls the current server state, and GetProperties loads
                        // the listed properties into the client model. The strong-typed getters
                        // used next, such as Is_modifiable and Ref_list, read only what has been
                        // loaded this way.
                        dmService.RefreshObjects(modelobjects);
                        dmService.GetProperties(modelobjects, attr);

                        // Without write access the user may continue read-only, which sets
                        // hasRight to false for the Open call below, or stop here.
                        if (!dataset.Is_modifiable)
                        {
                            DialogResult dlgResult = MessageBox.Show("您没有修改权限，是否以只读方式打开？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            
                            
                            if(dlgResult==DialogResult.Yes){
                                hasRight=false;
                            }else{
                                return;
                            }
                        }
                        
                        // With write access the user may check the dataset out. A dataset already
                        // marked 'Y' is refused whoever holds it. Declining the checkout still
                        // opens the file writable.
                        if (dataset.Is_modifiable)
                        {
                            DialogResult dlgResult = MessageBox.Show("是否签出？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if(dlgResult==DialogResult.Yes){
                                if(dataset.Checked_out.Equals("Y")){
                                    System.Windows.Forms.MessageBox.Show("对不起，文件已签出！请确认文件签入后执行此操作");
                                    return;
                                }
                                modelobjects = new ModelObject[1];
                                modelobjects[0] = dataset;
                                // Checkout is sent with an empty change id and an empty comment,
                                // and the reservation is made before any file is downloaded.
                                rService.Checkout(modelobjects, "", "");
                                ed1.WriteMessage("文件已签出");
                                ed1.WriteMessage("\n");
                            }
                        }


                        // Only the first named reference is used. Its relative directory and
                        // original file name are loaded so the TEMP copy can be given the name the
                        // file had when it was uploaded.
                        ModelObject[] refList = dataset.Ref_list;
                        ed1.WriteMessage("长度:" + refList.Length);

                        ed1.WriteMessage(refList[0].GetType().ToString());
                        ImanFile refer = refList[0] as ImanFile;

                        modelobjects = new ModelObject[]{refer};
                        attr=new string[]{"relative_directory_path", "original_file_name" };
                        dmService.RefreshObjects(modelobjects);
                        dmService.GetProperties(modelobjects, attr);

                        ed1.WriteMessage("路径:" + refer.Relative_directory_path + "\n");
                        ed1.WriteMessage("文件名:" + refer.Original_file_name + "\n");

                        String originalFileName = refer.Original_file_name; //客户端的文件名

                        ed1.WriteMessage("Original_file_name : " + originalFileName + "\n");

                        string path = System.Environment.GetEnvironmentVariable("TEMP").ToString();
                        ed1.WriteMessage("TEMP:" + path.ToString() + "\n");


                        FileManagementService fmService = FileManagementService.getService(Session.getConnection());

                        ImanFile[] filedataArray = {refer };
                        Teamcenter.Services.Strong.Core._2006_03.FileManagement.FileTicketsResponse ftr = fmService.GetFileReadTickets(filedataArray);
                        ed1.WriteMessage("tickets : " + ftr.Tickets.Count + "\n");
                        foreach (System.Collections.DictionaryEntry entry in ftr.Tickets)
                        {
                            ed1.WriteMessage("键：" + entry.Key + "\n" + "值：" + entry.Value + "\n");
                        }

                        FileManagementUtility dmutil = new FileManagementUtility(Session.getConnection());

                        // GetFiles downloads every reference in refList into the local cache. Only
                        // the first returned file is copied out, matching the single reference
                        // whose name was read above.
                        GetFileResponse response =dmutil.GetFiles(refList);


                        System.IO.FileInfo[] cacheFileList = response.GetFiles();
                        ed1.WriteMessage("文件个数：" + cacheFileList.Length + "\n");
                        System.IO.FileInfo cacheFile = cacheFileList[0];

                        // The copy goes to TEMP\<original_file_name> with overwrite on, so opening
                        // two datasets whose files share a name replaces the earlier copy. Setting
                        // attributes to Normal clears read-only or other attributes carried over
                        // from the cache file.
                        string dwgPath = path + "\\" + originalFileName;

                        ed1.WriteMessage("拷贝路径：" + dwgPath + "\n");

                        System.IO.File.Copy(cacheFile.FullName, dwgPath, true);

                        System.IO.File.SetAttributes(dwgPath, System.IO.FileAttributes.Normal);//设置为可编辑

                        // The form is closed before the drawing is opened. The break after the
                        // open ends the search, so at most one dataset is opened per click.
                        openfrom.Hide();
                        openfrom.Dispose();
                        if (System.IO.File.Exists(dwgPath))
                        {
                            ApplicationServices.DocumentCollection acdc=ApplicationServices.Application.DocumentManager;

                            // The second argument of Open is the read-only flag, so the drawing
                            // opens read-only exactly when hasRight was cleared above. hasRight is
                            // then reset so the next open defaults to writable.
                            acdc.Open(dwgPath, !hasRight);
                            hasRight = true;
                        }
                        else
                        {
                            ed1.WriteMessage("对不起，用户临时目录下不存在此文件\n");
                        }
                        break;

                    }
                }

      
            }
            else
            {
                ed1.WriteMessage("请选择正确的数据集类型\n");
                System.Windows.Forms.MessageBox.Show("请选择正确的数据集类型");
            }

      
            #endregion

        }

        /// <summary>
        /// Search button: hides and disposes the open form and shows a new Search form with the
        /// same document, user and xmlpath. No handlers are attached to the Search form here.
        /// </summary>
        private void openbutton2_Click(object sender, EventArgs e){

            openfrom.Hide();
            searchfrom=new form.Search();
            searchfrom.appdoc=Hello.appodc;
            searchfrom.user=loginuser;
            searchfrom.xmlpath=xmlpath;
            searchfrom.Activate();
            searchfrom.Show();
            openfrom.Dispose();
        }
        private void c_back(object data)
        {
            ApplicationServices.DocumentCollection doccol = ApplicationServices.Application.DocumentManager;
            if (doccol.IsApplicationContext)
            {
                doccol.Open(Convert.ToString(data));
            }
        }


        /// <summary>
        /// SAVE_AS runs the same flow as SAVE_TO_TC, including its login check.
        /// </summary>
        [CommandMethod("SAVE_AS")]

        public void saveas()
        {
            savetotc();
        }

        /// <summary>
        /// Attaches a plotted PDF to itemRev in two lookups. First it scans the JK8_AutoCAD
        /// datasets related by IMAN_specification for one whose file's original name equals
        /// pdfName; on a hit, pdfName is rebuilt from that dataset's object name with the extension
        /// swapped. Then it looks for a pdfDatasetType dataset under JK8PdfFileRelation whose
        /// object_string equals pdfName. If one exists its file is replaced in place; otherwise a
        /// new dataset is created, related and filled.
        /// </summary>
        public void savePDFToTC(ItemRevision itemRev, string pdfPath, string pdfName, string pdfDatasetType,string pdfDatasetReferenceName)
        {
            DataManagementService dmService = DataManagementService.getService(Session.getConnection());
            ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            Dataset dwg_dataset = null;
            Dataset pdf_dataset = null;

            string fileNameInDataSet = null;
            bool hasDWG = false;
            bool hasPdf = false;
            bool is_update = false;

            ed1.WriteMessage("开始查找到DWG数据集\n");
            //找到DWG数据集
            ExpandGRMRelationsPref pref = new ExpandGRMRelationsPref();
            RelationAndTypesFilter2 prefInfo = new RelationAndTypesFilter2();
            prefInfo.RelationName = "IMAN_specification";
            string[] datatype = new string[] { "JK8_AutoCAD" };
            prefInfo.ObjectTypeNames = datatype;
            pref.ExpItemRev = false;
            RelationAndTypesFilter2[] info = { prefInfo };
            pref.Info = info;

            ModelObject[] moItems = { itemRev };
            ExpandGRMRelationsResponse response = dmService.ExpandGRMRelationsForPrimary(moItems, pref);
            if (response.Output.Length > 0)
            {
                for (int i = 0; i < response.Output.Length; i++)
                {
                    ExpandGRMRelationsOutput output1 = response.Output[i];
                    for (int j = 0; j < output1.OtherSideObjData.Length; j++)
                    {
                        ExpandGRMRelationsData data = output1.OtherSideObjData[j];
                        if (data.OtherSideObjects.Length > 0)
                        {
                            for (int k = 0; k < data.OtherSideObjects.Length; k++)
                            {
                                // Each candidate dataset is refreshed and its ref_list loaded one
                                // at a time; datasets without files are skipped.
                                Dataset dataset = data.OtherSideObjects[k] as Dataset;
                                ModelObject[] items = { dataset };
                                string[] properties = { "ref_list" };
                                dmService.RefreshObjects(items);
                                dmService.GetProperties(items, properties);
                                ModelObject[] refObjects = dataset.Ref_list;
                                if (refObjects.Length == 0)
                                {
                                    continue;
                                }
                                for (int ii = 0; ii < refObjects.Length; ii++)
                                {
                                    ImanFile file = refObjects[ii] as ImanFile;
                                    ModelObject[] fileArray = { file };
                                    string[] fileAttr = { "original_file_name" };
                                    dmService.RefreshObjects(fileArray);
                                    dmService.GetProperties(fileArray, fileAttr);

                                    fileNameInDataSet = file.Original_file_name;
                                    ed1.WriteMessage("文件名称：" + fileNameInDataSet + "\n");
                                    // Plain string equality is used, so case and extension must
                                    // match exactly. The first matching file of the first matching
                                    // dataset wins.
                                    if (fileNameInDataSet == pdfName)
                                    {
                                        hasDWG = true;
                                        dwg_dataset = data.OtherSideObjects[k] as Dataset;
                                        ed1.WriteMessage("找到DWG数据集!\n");
                                        // The object name replaces pdfName, and only a trailing
                                        // .dwg or .DWG is swapped. 'A100.dwg' becomes 'A100.pdf'
                                        // and 'A100.DWG' becomes 'A100.PDF', while 'A100' or
                                        // 'A100.Dwg' keep their name unchanged.
                                        pdfName= dataset.Object_name;
                                        if(pdfName.EndsWith(".dwg")){
                                            pdfName = pdfName.Substring(0, pdfName.Length - 4) +".pdf";
                                        }else if(pdfName.EndsWith(".DWG")){
                                            pdfName = pdfName.Substring(0, pdfName.Length - 4) + ".PDF";
                                        }
                                      
                                        break;
                                    }
                                }
                                // hasDWG is tested after each loop level, so one match ends all
                                // four nested loops instead of only the innermost one.
                                if (hasDWG)
                                {
                                    break;
                                }
                            }
                        }
                        if (hasDWG)
                        {
                            break;
                        }
                    }
                    if (hasDWG)
                    {
                        break;
                    }
                }
            }
            //上传PDF
            ed1.WriteMessage("=======上传PDF数据集=========\n");
            ExpandGRMRelationsPref pref1 = new ExpandGRMRelationsPref();
            RelationAndTypesFilter2 prefInfo1 = new RelationAndTypesFilter2();

            // Second lookup: secondaries of type pdfDatasetType related by JK8PdfFileRelation.
            // This is also the relation created for a new PDF further down, so a later save finds
            // the dataset made by an earlier one.
            prefInfo1.RelationName = "JK8PdfFileRelation";
            string[] datatype1 = new string[] { pdfDatasetType };
            prefInfo1.ObjectTypeNames = datatype1;
            pref1.ExpItemRev = false;
            RelationAndTypesFilter2[] info1 = {prefInfo1};
            pref1.Info = info1;

            ModelObject[] moItems1 = { itemRev };
            ExpandGRMRelationsResponse response1 = dmService.ExpandGRMRelationsForPrimary(moItems1, pref1);

            if (response1.Output.Length > 0)
            {
                for (int i = 0; i < response1.Output.Length; i++)
                {
                    ExpandGRMRelationsOutput output1 = response1.Output[i];
                    for (int j = 0; j < output1.OtherSideObjData.Length; j++)
                    {
                        ExpandGRMRelationsData data = output1.OtherSideObjData[j];
                        if (data.OtherSideObjects.Length > 0)
                        {
                            for (int k = 0; k < data.OtherSideObjects.Length; k++)
                            {
                                Dataset dataset = data.OtherSideObjects[k] as Dataset;
                                string objString = dataset.Object_string;
                                // Matching is on object_string. break leaves only this inner loop,
                                // so with several output groups a later match can replace
                                // pdf_dataset.
                                if (objString == pdfName)
                                {
                                    hasPdf = true;
                                    pdf_dataset = data.OtherSideObjects[k] as Dataset;
                                    ed1.WriteMessage("找到PDF数据集!\n");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (hasPdf)
            {

                // checkOutByMe decides whether the dataset is checked in before the upload. A
                // checkout by any other user aborts the whole save; a 'Y' checkout that passes
                // that test is taken as this user's own.
                bool checkOutByMe = false;
                try
                {
                    ModelObject[] props1 ={pdf_dataset};
                    string[] attrs1 = { "is_modifiable", "checked_out","checked_out_user" };
                    dmService.RefreshObjects(props1);
                    dmService.GetProperties(props1, attrs1);
                    // The comparison is by Uid, so the same user signed in from another session
                    // still counts as the login user.
                    User usr = pdf_dataset.Checked_out_user as User;
                    if (usr != null)
                    {
                        // Not modifiable if item not checked out by this user
                        if (!(usr.Uid.Equals(loginuser.Uid)))
                        {
                            MessageBox.Show("该PDF图纸已被其他用户签出,无法保存到系统!");
                            return;
                        }
                    }

                    if (pdf_dataset.Checked_out.Equals("Y"))
                    {
                        checkOutByMe = true;

                    }

                }
                catch (NotLoadedException e)
                {
                    // A property that failed to load is only reported. The save carries on with
                    // checkOutByMe still false.
                    ed1.WriteMessage(e.Message);


                }
                 
                //替换文件
                Reservation reservationService = ReservationService.getService(Session.getConnection());

                ModelObject[] refObjects = null;

                #region 同名文件替换
                try
                {
                    ModelObject[] dataset_ref ={pdf_dataset};
                    string[] attr = { "ref_list" };
                    dmService.RefreshObjects(dataset_ref);
                    dmService.GetProperties(dataset_ref, attr);

                    // The existing dataset's references are loaded so the first file's name can be
                    // read. The upload below addresses the file by pdfDatasetReferenceName.
                    refObjects = pdf_dataset.Ref_list;
                }
                catch (NotLoadedException e)
                {
                    ed1.WriteMessage(e.Message);
                }

                ImanFile refer = refObjects[0] as ImanFile;
                ModelObject[] fileArray = { refer };
                string[] fileAttr = { "relative_directory_path", "original_file_name" };
                dmService.RefreshObjects(fileArray);
                dmService.GetProperties(fileArray, fileAttr);
                fileNameInDataSet = refer.Original_file_name;

                Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[] datasetFileInfos =
            new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[1];
                Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo fileInfo =
                    new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo();
                // FileName is the local PDF path. AllowReplace lets the upload overwrite an
                // existing file under the same named reference, and IsText false marks the file as
                // binary. NamedReferencedName picks the reference slot, which is 'PDF_Reference'
                // when called from savePDFToTc.
                fileInfo.FileName = pdfPath;
                fileInfo.AllowReplace = true;
                fileInfo.IsText = false;
                fileInfo.NamedReferencedName = pdfDatasetReferenceName;//referenceName;
                datasetFileInfos[0] = fileInfo;

                Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData ticketInput =
                    new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData();
                ticketInput.Dataset = pdf_dataset;
                // CreateNewVersion false writes into the dataset's current version instead of
                // creating a new one.
                ticketInput.CreateNewVersion = false;
                ticketInput.DatasetFileInfos = datasetFileInfos;

                ModelObject[] datacontainer = { pdf_dataset };

                // When the dataset is checked out to this user, it is checked in and refreshed
                // before the upload, so the save does not leave it reserved.
                if (checkOutByMe)
                {
                    reservationService.Checkin(datacontainer);
                }
              



                dmService.RefreshObjects(datacontainer);



                Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData[] ticketInputs = new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData[1];
                ticketInputs[0] = ticketInput;

                FileManagementUtility fmu = new FileManagementUtility(Session.getConnection());

                // PutFiles requests write tickets, transfers the file and commits it to the
                // dataset. Success is judged only by the partial-error count in the returned
                // ServiceData.
                ServiceData serviceData = fmu.PutFiles(ticketInputs);


                if (serviceData.sizeOfPartialErrors() > 0)
                {
                    ed1.WriteMessage("FileManagementService上传数据集错误" + serviceData.sizeOfPartialErrors());
                    MessageBox.Show("上传PDF失败！");
                }
                else
                {
                    dmService.RefreshObjects(datacontainer);
                    MessageBox.Show("上传PDF成功！");
                }

                #endregion

            }
            else
            {

                //只有数据集
                Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties[] datasetProps = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties[1];
                Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties datasetProp = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties();
                datasetProp.ClientId = "datasetWriteTixTestClientId";
                datasetProp.Type = pdfDatasetType;
                datasetProp.Name = pdfName;
                datasetProp.Description = "";
                datasetProp.Container = null;
                datasetProps[0] = datasetProp;


                Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateDatasetsResponse response2 =
                        dmService.CreateDatasets(datasetProps);

                // Output[0] is the single dataset requested above.
                pdf_dataset = response2.Output[0].Dataset;
                //构建数据集关系
                Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship[] relationshipInputs = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship[1];
                Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship relationshipInput = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship();
                relationshipInput.ClientId = "";
                relationshipInput.PrimaryObject = itemRev;
                relationshipInput.SecondaryObject = pdf_dataset;
                relationshipInput.RelationType = "JK8PdfFileRelation";
                relationshipInput.UserData = null;
                relationshipInputs[0] = relationshipInput;

                Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateRelationsResponse relationship_response =
                    dmService.CreateRelations(relationshipInputs);
                ed1.WriteMessage("数据集关系创建成功!\n");


                Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[] datasetFileInfos =
            new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[1];
                Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo fileInfo =
                    new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo();
                fileInfo.FileName = pdfPath;
                fileInfo.AllowReplace = true;
                fileInfo.IsText = false;
                fileInfo.NamedReferencedName = pdfDatasetReferenceName;//referenceName;

                datasetFileInfos[0] = fileInfo;

                Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData ticketInput =
                    new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData();
                ticketInput.Dataset = pdf_dataset;
                ticketInput.CreateNewVersion = false;
                ticketInput.DatasetFileInfos = datasetFileInfos;

                Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData[] ticketInputs = new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData[1];
                ticketInputs[0] = ticketInput;

                FileManagementUtility fmu = new FileManagementUtility(Session.getConnection());

                ServiceData serviceData = fmu.PutFiles(ticketInputs);


                if (serviceData.sizeOfPartialErrors() > 0)
                {
                    ed1.WriteMessage("FileManagementService上传数据集错误" + serviceData.sizeOfPartialErrors());
                    MessageBox.Show("上传PDF失败！");
                }
                else
                {
                    ed1.WriteMessage("上传数据集成功\n");
                    ModelObject[] props11 ={pdf_dataset};
                    dmService.RefreshObjects(props11);
                    MessageBox.Show("上传PDF成功！");
                }


            }

        }

        /// <summary>
        /// SAVE_PDF_TO_TC_TEST: plots the active drawing through PrintDwg.MultiSheetPlot2 with the
        /// name 'TEST' and stops. The returned path is neither uploaded nor shown.
        /// </summary>
        [CommandMethod("SAVE_PDF_TO_TC_TEST")]
        public void savePDFToTcTest()
        {
            ApplicationServices.Document document1 =ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            PrintDwg print = new PrintDwg(document1);
            string path =  print.MultiSheetPlot2("TEST");
        }

        // 信息记录方法
        private static string GetExceptionMsg(System.Exception ex, string backStr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("****************************异常文本****************************");
            sb.AppendLine("【出现时间】：" + DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
            if (ex != null)
            {
                sb.AppendLine("【异常类型】：" + ex.GetType().Name);
                sb.AppendLine("【异常信息】：" + ex.Message);
                sb.AppendLine("【堆栈调用】：" + ex.StackTrace);
                sb.AppendLine("【异常方法】：" + ex.TargetSite);
            }
            else
            {
                sb.AppendLine("【未处理异常】：" + backStr);
            }
            sb.AppendLine("***************************************************************");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the PDF name 'TZ-{material_id}-{object_name}-{prod_id}-{user_name}-{yyyyMMdd}'
        /// from the revision. material_id and object_name come from the first representation_for
        /// revision, and prod_id only from revisions of type JK8PartDraw_CADRevision. user_name
        /// comes from the owning user and the date from date_released. Missing parts stay empty but
        /// keep their dashes, so with only user u1 set the result is 'TZ----u1-' followed by the
        /// date. A null revision returns an empty string.
        /// </summary>
        public string getPDFName(ItemRevision dwgRev)
        {
            DataManagementService dmService = DataManagementService.getService(Session.getConnection());

            if (dwgRev == null)
            {
                return "";
            }
            string material_id = "";
            string object_name = "";

            string prod_id = "";    //零件号
            string user_name = "";
            string date_stamp = "";
            ModelObject[] props ={dwgRev};
            // All needed properties are loaded in one round trip; GetProperty and the strong
            // getters below read from this cache.
            string[] attrs = { "representation_for","jk8ProductIdentifyNO","owning_user","date_released","object_type"};
            dmService.RefreshObjects(props);
            dmService.GetProperties(props, attrs);
            if (dwgRev.Object_type.Equals("JK8PartDraw_CADRevision"))
            {
                prod_id = dwgRev.GetProperty("jk8ProductIdentifyNO").StringValue;
            }
            // Only the first related revision is used. Its item_id and object_name are loaded in
            // one batch together with any other related objects.
            ModelObject[] representation1s= dwgRev.Representation_for;
            if ((representation1s != null) && (representation1s.Length > 0))
            {
                string[] attrs1 = { "item_id", "object_name" };
                dmService.RefreshObjects(representation1s);
                dmService.GetProperties(representation1s, attrs1);
                ItemRevision thisRev = (representation1s[0]) as ItemRevision;

                material_id = thisRev.Item_id;
                object_name = thisRev.Object_name;

            }
            object owning_user1 = dwgRev.Owning_user;
            if (owning_user1 != null)
            {
                User owning_user = owning_user1 as User;
                ModelObject[] props1 ={owning_user};
                string[] attrs1 = { "user_name"};
                dmService.RefreshObjects(props1);
                dmService.GetProperties(props1, attrs1);
                user_name = owning_user.User_name;
            }
            DateTime da_te = dwgRev.Date_released;
            date_stamp = da_te.ToString("yyyyMMdd");

            return string.Format("TZ-{0}-{1}-{2}-{3}-{4}", material_id, object_name, prod_id, user_name, date_stamp);
        }

        /// <summary>
        /// SAVE_PDF_TO_TC: without a login it shows the login form and returns. Otherwise it turns
        /// the bypass flag on if it is off. For each title block that maps item_id and
        /// item_revision_id, it searches the item, finds the revision named in the block, plots a
        /// PDF named by getPDFName and uploads it through savePDFToTC. The finally block turns
        /// bypass off whenever it is on at the end.
        /// </summary>
        [CommandMethod("SAVE_PDF_TO_TC")]
        public void savePDFToTc()
        {
            if(loginuser==null){
                login();
                return;
            }
            else
                hadlogin = true;
            ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;


            // The bypass service is obtained before the try so the finally block can use it.
            S8SoaBypassServiceService bypassService = S8SoaBypassServiceService.getService(Session.getConnection());
            try
            {
                // Bypass is switched on only when it is off. The finally switches it off whenever
                // it is on at the end, which also turns off a bypass that was already on before
                // this command.
                bool ignoreOwnership = bypassService.AskBypass();
                if(!ignoreOwnership){
                    bypassService.SetBypass(true);
                }

                if (hadlogin)
                {
                    getFilePuid();
                    string item = null;
                    string itemrev = null;

                    DataManagementService dmService = DataManagementService.getService(Session.getConnection());
                    ApplicationServices.Document document1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    OriginTool ot = new OriginTool();
                    //获取标题栏信息，检索item 和 itemrevision
                    ed1.WriteMessage("\n开始获取标题栏信息...\n");
                    // The first pass over the title blocks only prints each CAD attribute with its
                    // value and its mapped Teamcenter name, object level, writable flag and sync
                    // flag, as labelled in the output. The second pass does the work.
                    ArrayList btlVec = new ArrayList();
                    OriginReadXml xml = new OriginReadXml();
                    btlVec = xml.OriginReadBTLXML(xmlpath);
                    for (int i = 0; i < btlVec.Count; i++)
                    {
                        OriginBTL btlinfo = (OriginBTL)btlVec[i];
                        ed1.WriteMessage("标题栏块参照名称：" + btlinfo.Btlname + "\n");
                        ed1.WriteMessage("标题栏详细信息:\n");
                        foreach (System.Collections.DictionaryEntry temp in btlinfo.Btldatatable)
                        {
                            ed1.WriteMessage("CAD属性名：" + temp.Key + "\tCAD属性值:" + temp.Value + "\tTC属性名:" + btlinfo.Btltctable[temp.Key] + "\tTC系统类型:" + btlinfo.Btltypetable[temp.Key] + "\t可写：" + btlinfo.Btlwritetable[temp.Key] + "\t可同步:" + btlinfo.Btlfromtctable[temp.Key] + "\n");
                        }
                    }
                    for (int i = 0; i < btlVec.Count; i++)
                    {
                        OriginBTL btlinfo = (OriginBTL)btlVec[i];
                        //查找标题栏中item_id和item_revision_id对应的cad属性名
                        object item_id = ot.getKeyFromValue(btlinfo.Btltctable, "item_id");
                        object item_revision_id = ot.getKeyFromValue(btlinfo.Btltctable, "item_revision_id");
                        if (item_id == null)
                        {
                            ed1.WriteMessage("系统没有找到item_id所对应的图纸信息，系统中断\n");
                            return;
                        }
                        if (item_revision_id == null)
                        {
                            ed1.WriteMessage("系统没有找到item_revision_id所对应的图纸信息，系统中断\n");
                            return;
                        }
                        item = btlinfo.Btldatatable[item_id].ToString();
                        if (item == null || item.Trim().Equals(""))
                        {
                            ed1.WriteMessage("获取的Item信息为空，系统继续循环\n");
                            continue;
                        }
                        itemrev = btlinfo.Btldatatable[item_revision_id].ToString();
                        ed1.WriteMessage(string.Format("ID=>{0}   REV=>{1}", item, itemrev));

                        // The item is searched by id through OriginTool. Every hit is processed,
                        // and each one produces its own plot and upload.
                        SavedQueryResults queryResult = ot.getSearchItem(item);


                        if (queryResult != null && queryResult.NumOfObjects > 0)//查询到图纸
                        {
                            ed1.WriteMessage("\n>>\n");
                            bool hasPdf = false;
                            for (int j = 0; j < queryResult.NumOfObjects; j++)
                            {
                                Item item1 = queryResult.Objects[j] as Item;
                                ModelObject[] items ={item1};
                                string[] attrs = { "revision_list", "is_modifiable" };

                                ed1.WriteMessage("\n>>1\n");
                                dmService.RefreshObjects(items);
                                ed1.WriteMessage("\n>>2\n");
                                dmService.GetProperties(items, attrs);
                                ModelObject[] revisions = item1.Revision_list;
                                dmService.RefreshObjects(revisions);
                                ItemRevision revision = null;
                                string realItemRev = "";
                                // The revision whose item_revision_id equals the title-block
                                // revision is kept. revision is reset to null after each miss, so
                                // it is non-null after the loop only on a match. With revisions A
                                // and B and title revision B the loop stops at B; with title
                                // revision C there is no match and the command ends.
                                for (int k = 0; k < revisions.Length; k++)
                                {

                                    string[] attrsRev = { "item_revision_id" };
                                    revision = revisions[k] as ItemRevision;
                                    ModelObject[] revisioins = { revision };
                                    dmService.RefreshObjects(revisioins);
                                    dmService.GetProperties(revisioins, attrsRev);

                                    realItemRev = revision.Item_revision_id;
                                    if (realItemRev.Equals(itemrev))
                                    {
                                        break;
                                    }
                                    revision = null;
                                }
                                if (revision == null)
                                {
                                    ed1.WriteMessage("Item没有对应版本\n");
                                    return;
                                }

                                // The PDF name comes from the matched revision. The active drawing
                                // is plotted under that name, and the upload runs only when the
                                // returned path names an existing file.
                                string pdfName = getPDFName(revision);
                                PrintDwg print = new PrintDwg(document1);

                                string path = print.MultiSheetPlot2(pdfName);
                                if (System.IO.File.Exists(path))
                                {
                                        ed1.WriteMessage("导出文件路径：" + path + "。\n");
                                        if (path.Length > 0) {
                                            savePDFToTC(revision, path, pdfName, "PDF", "PDF_Reference");
                                        }
                                }
                                else
                                {
                                    ed1.WriteMessage("导出文件路径不存在\n");
                                }

                            }
                        }
                    }
                }

            }
            catch (System.Exception e)
            {
                // Any exception, including SOA service failures, ends the loop and is shown in a
                // modal error box; the finally still resets the bypass.
                string str = GetExceptionMsg(e, string.Empty);
                MessageBox.Show(str, @"系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (bypassService.AskBypass())
                {
                    bypassService.SetBypass(false);
                }
            }


        }


        /// <summary>
        /// SAVE_TO_TC: reads the title blocks and detail rows through the XML config and looks up
        /// the item named in each title block. If the item is found and the user confirms, it
        /// updates the Item, ItemRevision and master form properties from rows flagged writable and
        /// updatable. A non-modifiable or released revision is refused, and the BOM can optionally
        /// be rebuilt. If the item is not found, a SaveToTC form is opened, and its button creates
        /// the item in savebutton1_Click.
        /// </summary>
        [CommandMethod("SAVE_TO_TC")]

        public void savetotc()
        {
            if (loginuser == null)
            {
                login();
            }
            else
                hadlogin = true;

            if (hadlogin)
            {

                string item = "";
                DataManagementService dmService = DataManagementService.getService(Session.getConnection());
                ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                OriginTool ot = new OriginTool();
                ed1.WriteMessage("\n开始获取标题栏信息...\n");
                ArrayList btlVec = new ArrayList();
                OriginReadXml xml = new OriginReadXml();
                //读取标题栏信息
                btlVec = xml.OriginReadBTLXML(xmlpath);
                for (int i = 0; i < btlVec.Count; i++)
                {
                    OriginBTL btlinfo = (OriginBTL)btlVec[i];
                    ed1.WriteMessage("标题栏块参照名称：" + btlinfo.Btlname + "\n");
                    ed1.WriteMessage("标题栏详细信息:\n");
                    foreach (System.Collections.DictionaryEntry temp in btlinfo.Btldatatable)
                    {
                        ed1.WriteMessage("CAD属性名：" + temp.Key + "\tCAD属性值:" + temp.Value + "\tTC属性名:" + btlinfo.Btltctable[temp.Key] + "\tTC系统类型:" + btlinfo.Btltypetable[temp.Key] + "\t可写：" + btlinfo.Btlwritetable[temp.Key] + "\n");
                    }
                }

                ed1.WriteMessage("开始获取明细栏信息...\n");
                // Detail rows are read from the same XML config. Each row's tables map a CAD
                // attribute to its value, its Teamcenter name, a BOM-line flag and a writable
                // flag, as the log labels show.
                System.Collections.Generic.List<OriginMXL> bomVec = new System.Collections.Generic.List<OriginMXL>();
                bomVec = xml.OriginReadMXLXML(xmlpath);
                for (int i = 0; i < bomVec.Count; i++)
                {
                    OriginMXL btlinfo = bomVec[i];
                    ed1.WriteMessage("明细栏块参照名称：" + btlinfo.Mxlname + "\n");
                    ed1.WriteMessage("明细栏" + i + "详细信息:\n");
                    foreach (System.Collections.DictionaryEntry temp in btlinfo.Mxldatatable)
                    {
                        ed1.WriteMessage("CAD属性名：" + temp.Key + "\tCAD属性值:" + temp.Value + "\tTC属性名:" + btlinfo.Mxltctable[temp.Key] + "\tis_bomline:" + btlinfo.Mxlisbomtable[temp.Key] + "\twritable:" + btlinfo.Mxlupdatetable[temp.Key] + "\n");
                    }
                }

                ed1.WriteMessage("明细栏个数为:" + bomVec.Count);
                ed1.WriteMessage("开始为bom结构排序\n");
                ed1.WriteMessage("排序成功...\n");
                for (int i = 0; i < btlVec.Count; i++)
                {
                    OriginBTL btlinfo = (OriginBTL)btlVec[i];
                    //从标题栏中得到item标识
                        object item_id = ot.getKeyFromValue(btlinfo.Btltctable, "item_id");
                        // A block without an item_id mapping ends the whole command, while a blank
                        // id value still goes to the search.
                        if (item_id == null)
                        {
                            ed1.WriteMessage("系统没有找到item_id所对应的图纸信息，系统中断\n");
                            return;
                        }
                        SavedQueryResults queryResult = ot.getSearchItem(btlinfo.Btldatatable[item_id].ToString());

                        if (queryResult != null && queryResult.NumOfObjects > 0)
                        {
                            // There is one confirmation per found block; answering No ends the
                            // whole command, including blocks not yet processed.
                            DialogResult result1 = MessageBox.Show("找到对应标题栏Item，是否更新？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                            if (result1 == DialogResult.No || result1 == DialogResult.None)
                            {
                                ed1.WriteMessage("放弃更新" + "\n");
                                return;
                            }
                            if (result1 == DialogResult.Yes)
                            {
                                // Every item returned by the search is updated the same way. The
                                // id read here is used later in the master form name.
                                for (int j = 0; j < queryResult.NumOfObjects; j++)
                                {
                                    Item item1 = queryResult.Objects[j] as Item;
                                    ModelObject[] items ={item1};
                                    string[] attrs = { "item_id", "object_name", "object_string" };


                                    dmService.RefreshObjects(items);
                                    dmService.GetProperties(items, attrs);
                                    string realItemId = item1.Item_id;
                                    string realItemName = item1.Object_name;
                                    //查询ItemRevision信息。
                                    Dataset dataset = null;
                                    GetItemFromIdInfo itemId=new GetItemFromIdInfo();
                                    itemId.ItemId=item1.Item_id;
                                    GetItemFromIdInfo[] itemIds={itemId};
                                    GetItemFromIdPref idPref=new GetItemFromIdPref();

                                    // GetItemFromId, with one revision requested, resolves the
                                    // item by id; the revision itself is then chosen from
                                    // revision_list below.
                                    GetItemFromIdResponse gctResponse =
                                        dmService.GetItemFromId(itemIds, 1,idPref);
                                    // Rows typed 'Item' whose writable and update flags are both
                                    // '1' are gathered as Teamcenter property name to drawing
                                    // value. They are sent in one SetDisplayProperties call, and
                                    // Hashtable.Add throws if two rows map to the same Teamcenter
                                    // name. Partial errors are not reported; only success is
                                    // logged.
                                    if (btlinfo.Btltypetable.ContainsValue("Item")){
                                        
                                        ed1.WriteMessage("正在更新Item属性" + "\n");
                                        Hashtable attribute = new Hashtable();
                                        foreach (DictionaryEntry temp in btlinfo.Btltypetable)
                                        {
                                            if (temp.Value.ToString() == "Item" && btlinfo.Btlwritetable[temp.Key].ToString() == "1" &&
                                                btlinfo.Btlupdatetable[temp.Key].ToString() == "1")
                                            {
                                                string infoP = temp.Key.ToString();
                                                string value = btlinfo.Btldatatable[infoP].ToString();
                                                string tcP = btlinfo.Btltctable[infoP].ToString();
                                                attribute.Add(tcP, value);
                                            }
                                        }
                                        if (attribute.Count > 0)
                                        {
                                            ServiceData sd = dmService.SetDisplayProperties(items, attribute);
                                            if (sd.sizeOfPartialErrors() <= 0)
                                            {
                                                ed1.WriteMessage("更新Item属性成功" + "\n");
                                            }
                                        }
                                    }
                                    // Each output of GetItemFromId is handled in turn; its item's
                                    // revision_list is loaded and the listed revisions refreshed
                                    // before the scan.
                                    for (int k = 0;
                                         k < gctResponse.Output.Length;
                                         k++)
                                    {
                                        ModelObject[] revs ={ gctResponse.Output[k].Item };
                                        string[] revsAttr = { "revision_list", "is_modifiable" };
                                        dmService.RefreshObjects(revs);
                                        dmService.GetProperties(revs, revsAttr);
                                        ModelObject[] revision_lists =
                                            gctResponse.Output[k].Item.Revision_list;
                                        dmService.RefreshObjects(revision_lists);
                                        ItemRevision rev = null;
                                        string realItemRevId = "";
                                        // The title revision is matched only when the block maps
                                        // item_revision_id. Without that mapping rev is never
                                        // reset, so the loop ends on the last revision in
                                        // revision_list. With revisions A, B and C and no mapping
                                        // it picks C; with the mapping and title revision B it
                                        // stops at B.
                                        for (int l = 0; l < revision_lists.Length; l++)
                                        {
                                            ModelObject[] inner ={ revision_lists[l] };
                                            string[] attrs2 = { "item_revision_id","is_modifiable","checked_out","item_id","release_status_list","IMAN_master_form_rev" };
                                            rev = revision_lists[l] as ItemRevision;
                                            dmService.RefreshObjects(inner);
                                            dmService.GetProperties(inner, attrs2);
                                            if (btlinfo.Btltctable.ContainsValue("item_revision_id"))
                                            {
                                                if (rev.Item_revision_id ==
                                                    btlinfo.Btldatatable[
                                                        ot.getKeyFromValue(
                                                            btlinfo.Btltctable,
                                                            "item_revision_id")].ToString())
                                                {
                                                    break;
                                                }
                                                rev = null;
                                            }
                                        }
                                        if (rev == null)
                                        {
                                            ed1.WriteMessage("Item没有对应版本\n");
                                            return;
                                        }
                                        realItemRevId = rev.Item_revision_id;
                                        Teamcenter.Soa.Client.Model.Strong.ReleaseStatus[] statuses = rev.Release_status_list;
                                        // A non-modifiable revision, or one with any release
                                        // status, ends the whole command before anything on the
                                        // revision or its forms is written.
                                        if (! rev.Is_modifiable)
                                        {
                                            MessageBox.Show("ItemRevision为只读,您没有保存权限!");
                                            return;
                                        }
                                        if (statuses.Length>0)
                                        {
                                            string tip = "Item ID为" + rev.Item_id + "的最新版本已发布！";
                                            MessageBox.Show(tip);
                                            return;
                                        }

                                        // Same rule as for the item: 'ItemRevision' rows with both
                                        // flags '1' are set on the revision in one
                                        // SetDisplayProperties call.
                                        if (btlinfo.Btltypetable.ContainsValue(
                                            "ItemRevision"))
                                        {
                                            ed1.WriteMessage("正在更新ItemRevision属性" + "\n");
                                            Hashtable attribute = new Hashtable();
                                            ModelObject[] mos =
                                                new Teamcenter.Soa.Client.Model.ModelObject[]
                                                    { rev };

                                            foreach (DictionaryEntry temp in
                                                btlinfo.Btltypetable)
                                            {
                                                if (temp.Value.ToString() ==
                                                    "ItemRevision" &&
                                                    btlinfo.Btlwritetable[
                                                        temp.Key].ToString() ==
                                                    "1" &&
                                                    btlinfo.Btlupdatetable[
                                                        temp.Key].ToString() == "1")
                                                {
                                                    string infoP =
                                                        temp.Key.ToString();
                                                    string value =
                                                        btlinfo.Btldatatable[infoP].
                                                            ToString();
                                                    string tcP = btlinfo.Btltctable[infoP].
                                                        ToString();
                                                    attribute.Add(tcP, value);
                                                }
                                            }
                                            if (attribute.Count > 0)
                                            {
                                                ServiceData sd =
                                                    dmService.SetDisplayProperties(
                                                        mos, attribute);
                                                if (sd.sizeOfPartialErrors() <= 0)
                                                {
                                                    ed1.WriteMessage(
                                                        "更新ItemRevision属性成功" + "\n");
                                                }
                                            }
                                        }
                                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo forminfo = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo();
                                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[] forminfos = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[1];
                                        // IMAN_master_form_rev was loaded together with the
                                        // revision's other properties above.
                                        ModelObject[] inner_master_forms = rev.IMAN_master_form_rev;
                                        for (int z = 0; z < inner_master_forms.Length; z++)
                                        {
                                            Teamcenter.Soa.Client.Model.Strong.Form formk = inner_master_forms[z] as Teamcenter.Soa.Client.Model.Strong.Form;
                                            Boolean isDefault = false;
                                            string[] keys = new string[1];
                                            Hashtable attribute = new Hashtable();

                                            // For each 'Form' row with both flags '1', the current
                                            // form value is fetched and compared with the drawing
                                            // value. Equal values are left out, and an empty
                                            // system value takes the drawing value. Otherwise the
                                            // user decides whether to overwrite. Each value is
                                            // wrapped in a one-element string array, the shape
                                            // AttributesMap carries into CreateOrUpdateForms.
                                            if (btlinfo.Btltypetable.ContainsValue("Form"))
                                            {


                                                foreach (DictionaryEntry temp in btlinfo.Btltypetable)
                                                {
                                                    if (temp.Value.ToString() == "Form" && btlinfo.Btlwritetable[temp.Key].ToString() == "1" && btlinfo.Btlupdatetable[temp.Key].ToString() == "1")
                                                    {
                                                        string infoP = temp.Key.ToString();
                                                        string value = btlinfo.Btldatatable[infoP].ToString();
                                                        string tcP = btlinfo.Btltctable[infoP].ToString();
                                                        string writable = btlinfo.Btlwritetable[infoP].ToString();
                                                        ed1.WriteMessage("取属性" + tcP + "\n");
                                                        keys[0] = tcP;
                                                        // The property is loaded for all master forms at
                                                        // once; a partial error skips only this row.
                                                        ServiceData result = dmService.GetProperties(inner_master_forms, keys);
                                                        if (result.sizeOfPartialErrors() > 0)
                                                        {
                                                            continue;
                                                        }
                                                        Teamcenter.Soa.Client.Model.Property prop = inner_master_forms[z].GetProperty(tcP);
                                                        //对比图纸中和系统中属性的值是否一样，不一样需要判断系统中的属性值是否为空，为空直接就赋值为图纸中属性值，不为空询问是否覆盖。
                                                        if (value != prop.StringValue)
                                                        {
                                                            if (prop.StringValue == "")
                                                            {
                                                                isDefault = true;
                                                            }
                                                            else
                                                            {
                                                                string tip = "当前标题栏图纸:" + infoP + "属性值" + value + "与系统内:" + tcP + "属性值" + prop.StringValue + "不一致,是否覆盖系统内属性?";
                                                                DialogResult result3 = MessageBox.Show(tip, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                                                if (result3 == DialogResult.Yes)
                                                                {
                                                                    isDefault = true;
                                                                }
                                                            }
                                                            //更新Item标题栏属性和formType一致情况下
                                                            string[] temps = { "" };
                                                            if (isDefault)
                                                                temps[0] = value;
                                                            else
                                                                temps[0] = prop.StringValue;
                                                            ed1.WriteMessage(tcP + ":" + temps[0] + "\n");
                                                            attribute.Add(tcP, temps);
                                                            keys[0] = "";
                                                        }
                                                    }
                                                }
                                            }
                                            ed1.WriteMessage("formAttrs:" + attribute.Count + "\n");
                                            foreach (DictionaryEntry temp in attribute)
                                            {
                                                ed1.WriteMessage(temp.Key + ":" + Convert.ToString(temp.Value) + "\n");
                                            }
                                            forminfo.AttributesMap = attribute;
                                            forminfo.ClientId = "1";
                                            forminfo.Description = "";
                                            forminfo.FormObject = formk;
                                            // The form name is '<item_id>/<revision_id>', for
                                            // example 'P100/A'. The form is saved straight to the
                                            // database as the ItemRevision Master form.
                                            forminfo.Name = (realItemId + "/" + realItemRevId);
                                            forminfo.ParentObject = null;
                                            forminfo.RelationName = "IMAN_master_form";
                                            forminfo.SaveDB = true;
                                            forminfo.FormType = "ItemRevision Master";
                                            forminfos[0] = forminfo;
                                            try
                                            {
                                                ed1.WriteMessage("开始更新" + "\n");
                                                CreateOrUpdateFormsResponse response =
                                                    dmService.CreateOrUpdateForms(
                                                        forminfos);
                                                ModelObject[] updatedObjects =
                                                {
                                                    response.ServiceData.
                                                        GetUpdatedObject(0)
                                                };
                                                dmService.RefreshObjects(
                                                    updatedObjects);
                                                ed1.WriteMessage("更新完成" + "\n");
                                                // break follows a successful update, so only the
                                                // first master form that updates without a
                                                // ServiceException is written. An exception moves on
                                                // to the next form with a new attribute set.
                                                break;
                                            }
                                            catch (Schemas.Soa._2006_03.Exceptions.ServiceException e)
                                            {
                                                ed1.WriteMessage(e.Message);
                                            }
                                        }
                                        // With detail rows present, the user may rebuild the BOM.
                                        // The item's first referencer whose object_type contains
                                        // 'Folder' becomes the folder that newly created child
                                        // items go into.
                                        if (bomVec.Count > 0)
                                        {
                                            DialogResult result2 = MessageBox.Show("是否刷新BOM", "提示", MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Question);
                                            if (result2 == DialogResult.Yes)
                                            {
                                                Folder folder=null;
                                                WorkspaceObject[] wosArray = { item1 };
                                                // WhereReferenced with level 1 returns only the
                                                // direct referencers of the item.
                                                WhereReferencedResponse wheReResponse = dmService.WhereReferenced(wosArray, 1);

                                                WhereReferencedOutput[] wheReferOutput = wheReResponse.Output;
                                                for (int ki = 0; ki < wheReferOutput.Length; ki++)
                                                {
                                                    string change = "";

                                                    WhereReferencedInfo[] whereRferdInfo = wheReferOutput[ki].Info;

                                                    for (int ii = 0; ii < whereRferdInfo.Length; ii++)
                                                    {
                                                        WhereReferencedInfo referenceInfo = whereRferdInfo[ii]; 
                                                        change = referenceInfo.Referencer.Object_type;
                                                        if (change != null && change.Contains("Folder"))
                                                        {

                                                            folder = referenceInfo.Referencer as Folder;
                                                            ed1.WriteMessage("找到目标文件夹" + "\n");
                                                            // break leaves only the inner loop, so a folder
                                                            // found in a later output replaces an earlier one.
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (folder == null)
                                                {
                                                    CreateBomStructure(rev, dataset, bomVec, null);
                                                }
                                                else
                                                {
                                                    CreateBomStructure(rev, dataset, bomVec, folder);
                                                }
                                            }
                                        }

                                    }

                                }
                            }
                        }
                        else
                        {
                            //打开表单
                            savefrom = new HelloTeamcenter.form.SaveToTC();
                            // No item with this id exists, so a SaveToTC form is opened for this
                            // block with its detail rows. savefrom holds only the last form
                            // opened, and savebutton1_Click reads from whichever form it holds.
                            savefrom.appdoc = Hello.appodc;
                            savefrom.user = loginuser;
                            savefrom.btlinfo = btlinfo;
                            savefrom.bomlist = bomVec;
                            savefrom.xmlpath = xmlpath;
                            savefrom.button1.Click += new EventHandler(savebutton1_Click);
                            savefrom.Activate();
                            savefrom.Show();
                        }

                }
            }

        }




        /// <summary>
        /// Reads the DFHM_dstype preference through Tool and checks whether the revision already
        /// has an MSWord dataset. If not, it derives a template item id from the title item id and
        /// material grade and downloads that template's Word file. The file is uploaded as a new
        /// MSWord dataset named '&lt;item_id&gt;/&lt;rev_id&gt;' on the same revision.
        /// </summary>
        public void updateItemDataSet(ZwSoft.ZwCAD.EditorInput.Editor ed1, BTLClass btlinfo, Teamcenter.Soa.Client.Model.Strong.ItemRevision itemrevision, DataManagementService dmService,String rev_id)
        {
            HelloTeamcenter.hello.Tool tool = new HelloTeamcenter.hello.Tool();
            System.Collections.Hashtable resultHash = tool.getTCPreferences("DFHM_dstype");
            string[] dstype = (string[])resultHash["DFHM_dstype"];
            // An empty preference is only reported; the template lookup still runs with the empty
            // list.
            if (dstype.Length == 0)
            {
                ed1.WriteMessage("首选项DFHM_dstype配置有误\n");
            }
            for (int e = 0; e < dstype.Length; e++)
            {
                ed1.WriteMessage(dstype[e].ToString() + "\n");
            }
            ed1.WriteMessage("检查Item是否含有WORD类型数据集\n");
            bool hasword = checkHasWord(itemrevision, dmService);
            if (hasword)
            {
                ed1.WriteMessage("Item已经含有WORD类型数据集\n");
            }
            else
            {
                ed1.WriteMessage("Item不含有WORD类型数据集\n");
                ed1.WriteMessage("正在分析类型对应模板ID\n");
                // The template item id is matched against the preference values. An empty result
                // leaves filepath empty, and then nothing is created.
                string newItem = tool.getCorrespondItemID(tool.initItemType(btlinfo.Item_id, btlinfo.Materialgrade).Trim(), dstype);
                string filepath = "";
                if (newItem != null && newItem != "")
                {
                    SavedQueryResults resultItems = tool.getSearchItem(newItem);
                    ed1.WriteMessage("找到模板对象\n");
                    if (resultItems != null && resultItems.NumOfObjects > 0)
                    {
                        Item item = resultItems.Objects[0] as Item;
                        filepath = downloadfile(item);
                        ed1.WriteMessage("模板文件下载完成，路径" + filepath + "\n");
                    }
                }
                if (filepath != "")
                {
                    bool flag = uploadfile(filepath, btlinfo.Item_id + "/" + rev_id, itemrevision);
                    if (flag)
                        ed1.WriteMessage("创建相应的数据集模版成功\n");

                }
            }
        }

        /// <summary>
        /// Expands the revision's IMAN_specification secondaries, filtered to type MSWord. Returns
        /// true if any returned object's client class name is exactly MSWord; an empty response
        /// gives false.
        /// </summary>
        public bool checkHasWord(Teamcenter.Soa.Client.Model.Strong.ItemRevision itemrevision, DataManagementService dmService)
        {
            bool flag = false;
            ExpandGRMRelationsPref pref = new ExpandGRMRelationsPref();
            RelationAndTypesFilter2 prefInfo = new RelationAndTypesFilter2();

            prefInfo.RelationName = "IMAN_specification";
            string[] datatype = new string[] { "MSWord" };
            prefInfo.ObjectTypeNames = datatype;
            pref.ExpItemRev = false;
            RelationAndTypesFilter2[] info = { prefInfo };
            pref.Info = info;
            ModelObject[] moItems = { itemrevision };
            ExpandGRMRelationsResponse response = dmService.ExpandGRMRelationsForPrimary(moItems, pref);
            ExpandGRMRelationsOutput[] outputs = response.Output;
            for (int k = 0; k < outputs.Length; k++)
            {
                ExpandGRMRelationsOutput output1 = outputs[k];


                for (int j = 0; j < output1.OtherSideObjData.Length; j++)
                {
                    ExpandGRMRelationsData data = output1.OtherSideObjData[j];
                    for (int i = 0; i < data.OtherSideObjects.Length; i++)
                    {
                        Type t = data.OtherSideObjects[i].GetType();
                        string classname = t.Name;
                        if (classname == "MSWord")
                        {
                            flag = true;
                        }
                    }
                }
            }

            return flag;

        }

        /// <summary>
        /// Takes the last revision in the template item's revision_list and finds its MSWord
        /// datasets under IMAN_specification. For each one, it downloads the files to the cache and
        /// copies the first file to TEMP under its original name. The path of the last copy is
        /// returned, or an empty string when no MSWord dataset is found. An item with no revisions
        /// makes the index -1 and throws.
        /// </summary>
        public string downloadfile(Teamcenter.Soa.Client.Model.Strong.Item DMTItem)
        {
            string retuenString = "";
            DataManagementService dmService = DataManagementService.getService(Session.getConnection());
            ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            ModelObject[] revs = null;
            ModelObject[] refreshItems = { DMTItem };
            string[] attrs = { "revision_list" };
            dmService.RefreshObjects(refreshItems);
            dmService.GetProperties(refreshItems, attrs);
            revs = DMTItem.Revision_list;
            // revision_list order decides which revision is used; the last entry is taken.
            ItemRevision DMTItemRev = revs[revs.Length - 1] as ItemRevision;


            ExpandGRMRelationsPref pref = new ExpandGRMRelationsPref();
            RelationAndTypesFilter2 prefInfo = new RelationAndTypesFilter2();

            prefInfo.RelationName = "IMAN_specification";
            string[] datatype = new string[] { "MSWord" };
            prefInfo.ObjectTypeNames = datatype;
            pref.ExpItemRev = false;
            RelationAndTypesFilter2[] info = { prefInfo };
            pref.Info = info;
            ModelObject[] moItems = { DMTItemRev };
            ExpandGRMRelationsResponse response = dmService.ExpandGRMRelationsForPrimary(moItems, pref);
            for (int k = 0; k < response.Output.Length; k++)
            {
                ExpandGRMRelationsOutput output1 = response.Output[k];

                for (int j = 0; j < output1.OtherSideObjData.Length; j++)
                {
                    ExpandGRMRelationsData data = output1.OtherSideObjData[j];
                    for (int i = 0; i < data.OtherSideObjects.Length; i++)
                    {
                        Type t = data.OtherSideObjects[i].GetType();
                        string classname = t.Name;
                        if (classname == "MSWord")
                        {

                            Dataset drawDataset1 = data.OtherSideObjects[i] as Dataset;
                            ModelObject[] items ={drawDataset1};
                            string[] properties ={"is_modifiable","checked_out","ref_list"};
                            dmService.RefreshObjects(items);
                            dmService.GetProperties(items, properties);
                            ModelObject[] refObjects = drawDataset1.Ref_list;
                            ImanFile refer = refObjects[0] as ImanFile;

                            ModelObject[] fileArray = { refer };
                            string[] fileAttr ={ "relative_directory_path", "original_file_name" };
                            dmService.RefreshObjects(fileArray);
                            dmService.GetProperties(fileArray, fileAttr);
                            string originalFileName = refer.Original_file_name;
                            ed1.WriteMessage("Original_file_name : " + originalFileName + "\n");

                            string path = System.Environment.GetEnvironmentVariable("TEMP").ToString();
                            ed1.WriteMessage("TEMP:" + path.ToString() + "\n");

                            FileManagementUtility dmutil = new FileManagementUtility(Session.getConnection());

                            GetFileResponse response1 = dmutil.GetFiles(refObjects);


                            System.IO.FileInfo[] cacheFileList = response1.GetFiles();
                            System.IO.FileInfo cacheFile = cacheFileList[0];

                            retuenString = path + "\\" + originalFileName;
                            ed1.WriteMessage("拷贝路径：" + retuenString + "\n");

                            // Copy overwrites an existing file of the same name in TEMP, and
                            // SetAttributes clears read-only so the file can be uploaded and
                            // reused.
                            System.IO.File.Copy(cacheFile.FullName, retuenString, true);
                            System.IO.File.SetAttributes(retuenString, System.IO.FileAttributes.Normal);



                        }
                    }
                }
            }

            string returnstring = retuenString;
            return returnstring;
        }

        /// <summary>
        /// Creates an MSWord dataset named ds_name, relates it to rev by IMAN_specification, then
        /// uploads DMTFilepath as its 'word' reference. Returns true once PutFiles returns; the
        /// ServiceData it yields is not examined, and service exceptions propagate to the caller.
        /// </summary>
        public bool uploadfile(string DMTFilepath, string ds_name, Teamcenter.Soa.Client.Model.Strong.ItemRevision rev)
        {
            bool flag = false;
            DataManagementService dmService = DataManagementService.getService(Session.getConnection());
            ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties[] datasetProps = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties[1];
            Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties datasetProp = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties();
            datasetProp.ClientId = "datasetWriteTixTestClientId";
            datasetProp.Type = "MSWord";
            datasetProp.Name = ds_name;

            ed1.WriteMessage("ds_name====" + ds_name + "\n");
            datasetProp.Description = "";
            datasetProp.Container = null;
            datasetProps[0] = datasetProp;

            Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateDatasetsResponse response2 =
                    dmService.CreateDatasets(datasetProps);

            Dataset gx_dataset = response2.Output[0].Dataset;
            //构建数据集关系
            Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship[] relationshipInputs = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship[1];
            Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship relationshipInput = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship();
            relationshipInput.ClientId = "AppX-myTest";
            relationshipInput.PrimaryObject = rev;
            relationshipInput.SecondaryObject = gx_dataset;
            relationshipInput.RelationType = "IMAN_specification";
            relationshipInput.UserData = null;
            relationshipInputs[0] = relationshipInput;

            Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateRelationsResponse relationship_response =
                   dmService.CreateRelations(relationshipInputs);

            ed1.WriteMessage("数据集关系创建成功!\n");


            Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[] datasetFileInfos =
                new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[1];
            Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo fileInfo =
                new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo();
            fileInfo.FileName = DMTFilepath;
            ed1.WriteMessage("fileInfo.FileName===" + fileInfo.FileName + "\n");
            fileInfo.AllowReplace = true;
            fileInfo.IsText = false;
            fileInfo.NamedReferencedName = "word";
            datasetFileInfos[0] = fileInfo;

            Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData ticketInput =
                new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData();
            ticketInput.Dataset = gx_dataset;
            ticketInput.CreateNewVersion = false;
            ticketInput.DatasetFileInfos = datasetFileInfos;
            new FileManagementUtility(Session.getConnection()).PutFiles(new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData[] { ticketInput });
            flag = true;
            ModelObject[] datacontainer = { gx_dataset };
            dmService.RefreshObjects(datacontainer);
            return flag;
        }

        /// <summary>
        /// Save button of SaveToTC: creates the item for the form's title block in the chosen
        /// folder and fills its Item, ItemRevision and master form values from the block. It then
        /// creates a dataset described by the dataset XML, relates it and uploads the active
        /// drawing after saving it in place. Finally it optionally builds the BOM from the detail
        /// rows.
        /// </summary>
        public void savebutton1_Click(object sender, EventArgs e)
        {
            string item = "";
            string itemrev = "";
            DataManagementService dmService = DataManagementService.getService(Session.getConnection());
            Reservation rService = ReservationService.getService(Session.getConnection());
            ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            ed1.WriteMessage("==============\n");
            OriginTool ot = new OriginTool();
            OriginBTL btlinfo = savefrom.btlinfo;
            System.Collections.Generic.List<OriginMXL> bomVec = savefrom.bomlist;
            ed1.WriteMessage("标题栏ITEM：" + btlinfo.Btldatatable[ot.getKeyFromValue(btlinfo.Btltctable, "item_id")].ToString());
            ed1.WriteMessage("明细栏个数:" + bomVec.Count + "\n");

            TreeNode node = savefrom.treeView1.SelectedNode;

            #region 1.1.1.6	最新表单执行
            // Only a node whose selected image index is 1 is accepted as a folder; any other index
            // shows the 'choose a real folder' message.
            if (node.SelectedImageIndex == 1)
            {
                System.Collections.Generic.List<ALLOBJECT> folderlist = savefrom.folderlist;
                foreach (ALLOBJECT temp in folderlist)
                {
                    if (temp.treenode.Equals(node))
                    {
                        ed1.WriteMessage("找到指定文件夹\n");
                        Teamcenter.Soa.Client.Model.Strong.Folder folder = temp.workobject as Teamcenter.Soa.Client.Model.Strong.Folder;
                        ModelObject[] props ={folder};
                        string[] attrs ={"is_modifiable"};
                        dmService.RefreshObjects(props);
                        dmService.GetProperties(props, attrs);
                        // Write access to the folder is checked first because the new item is
                        // created directly in it.
                        if (!folder.Is_modifiable)
                        {
                            System.Windows.Forms.MessageBox.Show("您对目录没有写权限，请重新选择");
                            return;
                        }

                        //创建Item信息
                        Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties itemProp = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties();
                        Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateItemsResponse response = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateItemsResponse();
                        DataManagement dmoa = new DataManagement();
                        string itemType = savefrom.comboBox1.Text;
                        // One id pair is generated for the chosen type. The item keeps the
                        // title-block id, and the generated revision id is used only when the
                        // block has no item_revision_id mapping; the generated ids also name the
                        // cached forms.
                        Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemIdsAndInitialRevisionIds[] itemIdAndRev = dmoa.generateItemIds(1, itemType);
                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemCreationRelatedInfoResponse infoResponse =
                            dmService.GetItemCreationRelatedInfo(itemType, null);
                        // The form types for the item type are collected. createForms reads
                        // entries 0 and 1, so the type must report at least two form types.
                        string[] strForm = new string[infoResponse.FormAttrs.Length];
                        for (int j = 0; j < infoResponse.FormAttrs.Length; j++)
                        {
                            Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormAttributesInfo formAttr = infoResponse.FormAttrs[j];

                            strForm[j] = formAttr.FormType;
                        }
                        Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties[] dataProps = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties[itemIdAndRev.Length];
                        Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties tempProp = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties();
                        for (int i = 0; i < itemIdAndRev.Length; i++)
                        {
                            ed1.WriteMessage("start Create form in cache!\n");
                            ModelObject[] cacheData = dmoa.createForms(
                                itemIdAndRev[i].NewItemId, strForm[0], itemIdAndRev[i].NewRevId, strForm[1], null, false);
                            ed1.WriteMessage("Create form in cache sucessful!\n");
                            ed1.WriteMessage("set item properties!\n");

                            tempProp.ClientId = "AppX-Test";
                            // The item id comes from the title block. Item 'P100' with a revision
                            // mapping of 'B' creates P100/B; without the mapping it gets the
                            // generated revision id. A missing object_name mapping gives an empty
                            // name.
                            tempProp.ItemId = item = btlinfo.Btldatatable[
                                        ot.getKeyFromValue(
                                            btlinfo.Btltctable, "item_id")].
                                        ToString();
                            if (btlinfo.Btltctable.ContainsValue(
                                "item_revision_id"))
                            {
                                tempProp.RevId = btlinfo.Btldatatable[
                                        ot.getKeyFromValue(
                                            btlinfo.Btltctable,
                                            "item_revision_id")].
                                        ToString();
                            }
                            else
                            {
                                tempProp.RevId = itemIdAndRev[i].NewRevId;
                            }
                            itemrev = tempProp.RevId;
                            if (btlinfo.Btltctable.ContainsValue("object_name"))
                                tempProp.Name = btlinfo.Btldatatable[ot.getKeyFromValue(btlinfo.Btltctable, "object_name")].ToString();
                            else
                                tempProp.Name = "";
                            tempProp.Type = itemType;
                            tempProp.Description = "";
                            tempProp.Uom = "EA";
                            dataProps[i] = tempProp;

                        }
                        try
                        {
                            ed1.WriteMessage("start item create!\n");
                            // The item is created inside the selected folder, and the last Output
                            // entry provides the item and revision.
                            response = dmService.CreateItems(dataProps, (ModelObject)folder, "");
                            ed1.WriteMessage("create Items: " + btlinfo.Btldatatable[ot.getKeyFromValue(btlinfo.Btltctable, "item_id")].ToString() + "sucessful!\n");
                            ItemRevision outrev = null;
                            Item outIe = null;

                            for (int i = 0; i < response.Output.Length; i++)
                            {
                                outrev = response.Output[i].ItemRev;
                                outIe = response.Output[i].Item;

                            }
                            // When CreateItems returns no revision or no item, both are looked up
                            // through Query by the title id and revision. If either lookup also
                            // fails, the save stops.
                            if (outrev == null)
                            {
                                outrev = Query.queryItemRevByID(item, itemrev) as ItemRevision;
                                if (outrev == null)
                                {
                                    ed1.WriteMessage("版本查找不到，保存失败" + item + "/" + itemrev);
                                    return;
                                }
                            }
                            if (outIe == null)
                            {
                                outIe = Query.queryItemByID(item) as Item;
                                if (outIe == null)
                                {
                                    ed1.WriteMessage("对象查找不到，保存失败" + item);
                                    return;
                                }
                            }
                            // The new item gets the same 'Item' rows with both flags '1' that the
                            // update path uses, sent in one SetDisplayProperties call.
                            if (btlinfo.Btltypetable.ContainsValue("Item"))
                            {
                                ed1.WriteMessage("正在更新Item属性" + "\n");
                                Hashtable attribute = new Hashtable();
                                ModelObject[] mos = new Teamcenter.Soa.Client.Model.ModelObject[] { outIe };
                                foreach (DictionaryEntry temp1 in btlinfo.Btltypetable)
                                {
                                    if (temp1.Value.ToString() == "Item" && btlinfo.Btlwritetable[temp1.Key].ToString() == "1" && btlinfo.Btlupdatetable[temp1.Key].ToString() == "1")
                                    {
                                        string infoP = temp1.Key.ToString();
                                        string value = btlinfo.Btldatatable[infoP].ToString();
                                        string tcP = btlinfo.Btltctable[infoP].ToString();
                                        attribute.Add(tcP, value);
                                    }
                                }
                                if (attribute.Count > 0)
                                {
                                    ServiceData sd = dmService.SetDisplayProperties(mos, attribute);
                                    if (sd.sizeOfPartialErrors() <= 0)
                                    {
                                        ed1.WriteMessage("更新Item属性成功" + "\n");
                                    }
                                }
                            }
                            // The same selection for 'ItemRevision' rows is applied to the new
                            // revision.
                            if (btlinfo.Btltypetable.ContainsValue("ItemRevision"))
                            {
                                ed1.WriteMessage("正在更新ItemRevision属性" + "\n");
                                Hashtable attribute = new Hashtable();
                                ModelObject[] mos = new Teamcenter.Soa.Client.Model.ModelObject[] { outrev };
                                foreach (DictionaryEntry temp1 in btlinfo.Btltypetable)
                                {
                                    if (temp1.Value.ToString() == "ItemRevision" && btlinfo.Btlwritetable[temp1.Key].ToString() == "1" && btlinfo.Btlupdatetable[temp1.Key].ToString() == "1")
                                    {
                                        string infoP = temp1.Key.ToString();
                                        string value = btlinfo.Btldatatable[infoP].ToString();
                                        string tcP = btlinfo.Btltctable[infoP].ToString();
                                        attribute.Add(tcP, value);
                                    }
                                }

                                if (attribute.Count > 0)
                                {
                                    ServiceData sd = dmService.SetDisplayProperties(mos, attribute);
                                    if (sd.sizeOfPartialErrors() <= 0)
                                    {
                                        ed1.WriteMessage("更新ItemRevision属性成功" + "\n");
                                    }
                                }
                            }

                            // Master forms are written from drawing values without comparison.
                            // Each 'Form' row with both flags '1' is sent for every master form,
                            // one CreateOrUpdateForms call per form; a ServiceException is logged
                            // and the next form is tried.
                            Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo forminfo = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo();
                            ModelObject[] forms1 = null;
                            ModelObject[] rev1 ={ outrev };
                            string[] rev1Attr ={ "IMAN_master_form_rev", "is_modifiable", "item_revision_id" ,"item_id"};
                            dmService.RefreshObjects(rev1);
                            dmService.GetProperties(rev1, rev1Attr);
                            try
                            {
                                forms1 = outrev.IMAN_master_form_rev;

                                ed1.WriteMessage("get_IMAN_master_form_rev sucessful!\n");
                            }
                            catch (NotLoadedException ex)
                            {
                                ed1.WriteMessage(ex.Message);
                            }

                            Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[] formInfos = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[forms1.Length];
                            for (int i = 0; i < forms1.Length; i++)
                            {
                                Teamcenter.Soa.Client.Model.Strong.Form formk = forms1[i] as Teamcenter.Soa.Client.Model.Strong.Form;


                                Hashtable attribute = new Hashtable();

                                if (btlinfo.Btltypetable.ContainsValue("Form"))
                                {


                                    foreach (DictionaryEntry temp1 in btlinfo.Btltypetable)
                                    {
                                        if (temp1.Value.ToString() == "Form" && btlinfo.Btlwritetable[temp1.Key].ToString() == "1" && btlinfo.Btlupdatetable[temp1.Key].ToString() == "1")
                                        {
                                            string infoP = temp1.Key.ToString();
                                            string value = btlinfo.Btldatatable[infoP].ToString();
                                            string tcP = btlinfo.Btltctable[infoP].ToString();
                                            string writable = btlinfo.Btlwritetable[infoP].ToString();
                                            string[] temps = new string[1];
                                            temps[0] = "";
                                            temps[0] = value;
                                            attribute.Add(tcP, temps);
                                        }
                                    }
                                }

                                forminfo.AttributesMap = attribute;
                                forminfo.ClientId = "1";
                                forminfo.Description = "";
                                forminfo.FormObject = formk;
                                forminfo.Name = outrev.Item_id + "/" + outrev.Item_revision_id;
                                forminfo.ParentObject = null;
                                forminfo.RelationName = "IMAN_master_form";
                                forminfo.SaveDB = true;
                                forminfo.FormType = "ItemRevision Master";
                                formInfos[i] = forminfo;
                                try
                                {

                                    CreateOrUpdateFormsResponse response1 =
                                        dmService.CreateOrUpdateForms(
                                            new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[] { forminfo });
                                    ed1.WriteMessage("update form attributes sucessful!\n");
                                }
                                catch (Schemas.Soa._2006_03.Exceptions.ServiceException ex)
                                {
                                    ed1.WriteMessage(ex.Message);
                                }
                            }

                            //填写dataset数据
                            String item1 = outrev.Item_revision_id;
                            OriginReadXml xml1 = new OriginReadXml();
                            // The dataset's type, name and reference name come from the dataset
                            // XML and are completed from the title block by GetDataSetInfo.
                            OriginDataSet dataset = xml1.OriginReadDataSetXML(xmlpath);
                            dataset = ot.GetDataSetInfo(dataset, btlinfo);
                            ed1.WriteMessage("准备数据集数据完成\n");

                            //创建数据集
                            Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties[] datasetProps = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties[1];
                            Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties datasetProp = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.DatasetProperties();
                            datasetProp.ClientId = "datasetWriteTixTestClientId";
                            datasetProp.Type = dataset.Datatype;
                            datasetProp.Name = dataset.Ds_name;
                            datasetProp.Description = "";
                            datasetProp.Container = null;
                            datasetProps[0] = datasetProp;
                            ed1.WriteMessage("准备创建数据集\n");
                            Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateDatasetsResponse response2 =
                                    dmService.CreateDatasets(datasetProps);
                            // An empty Output means no dataset was created; the message points to
                            // the dataset XML and nothing is related or uploaded.
                            if (response2.Output.Length == 0)
                            {
                                ed1.WriteMessage("创建数据集失败，请检查数据集.xml文件的配置信息");
                                return;
                            }
                            Dataset drawDataset1 = response2.Output[0].Dataset;
                            ed1.WriteMessage("创建数据集完成\n");
                            //设置关系
                            Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship[] relationshipInputs = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship[1];
                            Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship relationshipInput = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.Relationship();
                            relationshipInput.ClientId = "";
                            relationshipInput.PrimaryObject = outrev;
                            relationshipInput.SecondaryObject = drawDataset1;
                            relationshipInput.RelationType = "IMAN_specification";
                            relationshipInput.UserData = null;
                            relationshipInputs[0] = relationshipInput;

                            Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateRelationsResponse relationship_response =
                                dmService.CreateRelations(relationshipInputs);
                            ed1.WriteMessage("数据集关系创建成功!\n");

                            Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[] datasetFileInfos =
                                new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[1];
                            Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo fileInfo =
                                new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo();
                            ApplicationServices.DocumentCollection doccol=ApplicationServices.Application.DocumentManager;
                            ed1.WriteMessage("当前文件：" + doccol.MdiActiveDocument.Name + "\n");
                            ApplicationServices.Document document1 =ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                            // The drawing is saved in place first, so the upload sends its current
                            // content. The true argument keeps the previous file as a backup
                            // before the rename.
                            document1.Database.SaveAs(document1.Name, true, DwgVersion.Current, document1.Database.SecurityParameters);
                            string path = document1.Name;

                            fileInfo.FileName = path;

                            fileInfo.AllowReplace = true;
                            fileInfo.IsText = false;
                            // The named reference comes from the dataset XML, and the file is
                            // uploaded into the current dataset version.
                            fileInfo.NamedReferencedName = dataset.Refname;
                            datasetFileInfos[0] = fileInfo;

                            Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData ticketInput =
                                new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData();
                            ticketInput.Dataset = drawDataset1;
                            ticketInput.CreateNewVersion = false;
                            ticketInput.DatasetFileInfos = datasetFileInfos;
                            new FileManagementUtility(Session.getConnection()).PutFiles(new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData[] { ticketInput });
                            ed1.WriteMessage("DateSet check in successful\n");
                            ModelObject[] datacontainer = { drawDataset1 };
                            dmService.RefreshObjects(datacontainer);
                            if (bomVec.Count > 0)
                            {
                                DialogResult result2 = MessageBox.Show("是否刷新BOM", "提示", MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question);

                                // None is treated as No. Any other answer builds the BOM under the
                                // new revision, with new child items created in the same folder.
                                if (result2 == DialogResult.No || result2 == DialogResult.None)
                                {
                                    ed1.WriteMessage("放弃刷新BOM" + "\n");
                                }
                                else
                                {
                                    CreateBomStructure(outrev, drawDataset1, bomVec, folder);


                                }
                            }
                            // The form is closed only when everything above has finished; a
                            // ServiceException leaves it open, with the message written to the
                            // editor.
                            savefrom.Hide();
                            savefrom.Dispose();
                        }
                        catch (Schemas.Soa._2006_03.Exceptions.ServiceException ex)
                        {
                            ed1.WriteMessage(ex.Message);
                        }
                    }
                }


            }
            else
            {
                System.Windows.Forms.MessageBox.Show("请选择真实的文件夹！");
            }
            #endregion

        }
        /// <summary>
        /// LOGOUT: ends the server session only when someone is logged in, then clears loginuser
        /// and hadlogin so later commands ask for a login again.
        /// </summary>
        [CommandMethod("LOGOUT")]

        public void layout()
        {
            if (loginuser != null)
                SessionService.getService(Session.getConnection()).Logout();
            loginuser = null;
            hadlogin = false;
        }



        /// <summary>
        /// UPDATE_FROM_TC: pulls Teamcenter values into the title block of a writable drawing. For
        /// each block it finds the item and refuses process drawings, either through a puidList
        /// entry naming another item or the TM2_TEdrawing type. Rows with sync flag '1' whose
        /// Teamcenter value differs from the drawing are collected, keyed by CAD attribute name.
        /// SetTitleInfo and SetTitleInfo_v1 then write them, and only the first search hit is
        /// processed.
        /// </summary>
        [CommandMethod("UPDATE_FROM_TC")]

        public void updateFromTc()
        {
            if (loginuser == null)
            {
                login();
            }
            else
                hadlogin = true;
            if (hadlogin)
            {
                getFilePuid();
                string item = null;
                string itemrev = null;

                DataManagementService dmService = DataManagementService.getService(Session.getConnection());
                ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                ApplicationServices.Document document1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument;

                // A read-only drawing cannot take new title-block values, so the command stops
                // with a message.
                if (document1.IsReadOnly)
                {
                    System.Windows.Forms.MessageBox.Show("该文件为只读，不能更新属性!");
                }
                else
                {

                    OriginTool ot = new OriginTool();
                    //获取标题栏信息，检索item 和 itemrevision
                    ed1.WriteMessage("\n开始获取标题栏信息...\n");
                    ArrayList btlVec = new ArrayList();
                    OriginReadXml xml = new OriginReadXml();
                    btlVec = xml.OriginReadBTLXML(xmlpath);
                    for (int i = 0; i < btlVec.Count; i++)
                    {
                        OriginBTL btlinfo = (OriginBTL)btlVec[i];
                        ed1.WriteMessage("标题栏块参照名称：" + btlinfo.Btlname + "\n");
                        ed1.WriteMessage("标题栏详细信息:\n");
                        foreach (System.Collections.DictionaryEntry temp in btlinfo.Btldatatable)
                        {
                            ed1.WriteMessage("CAD属性名：" + temp.Key + "\tCAD属性值:" + temp.Value + "\tTC属性名:" + btlinfo.Btltctable[temp.Key] + "\tTC系统类型:" + btlinfo.Btltypetable[temp.Key] + "\t可写：" + btlinfo.Btlwritetable[temp.Key] + "\t可同步:" + btlinfo.Btlfromtctable[temp.Key] + "\n");
                        }
                    }
                    for (int i = 0; i < btlVec.Count; i++)
                    {
                        OriginBTL btlinfo = (OriginBTL)btlVec[i];
                        //查找标题栏中item_id和item_revision_id对应的cad属性名
                        object item_id = ot.getKeyFromValue(btlinfo.Btltctable, "item_id");
                        object item_revision_id = ot.getKeyFromValue(btlinfo.Btltctable, "item_revision_id");
                        if (item_id == null)
                        {
                            ed1.WriteMessage("系统没有找到item_id所对应的图纸信息，系统中断\n");
                            return;
                        }
                        if (item_revision_id == null)
                        {
                            ed1.WriteMessage("系统没有找到item_revision_id所对应的图纸信息，系统中断\n");
                            return;
                        }
                        item = btlinfo.Btldatatable[item_id].ToString();
                        if (item == null || item.Trim().Equals(""))
                        {
                            ed1.WriteMessage("获取的Item信息为空，系统继续循环\n");
                            continue;
                        }
                        itemrev = btlinfo.Btldatatable[item_revision_id].ToString();
                        System.Console.Out.WriteLine(string.Format("ID=>{0}   REV=>{1}", item, itemrev));
                        SavedQueryResults queryResult = ot.getSearchItem(item);
                        if (queryResult != null)
                        {
                            if (queryResult.NumOfObjects > 0)
                            {
                                bool isCheck = false;
                                for (int j = 0; j < queryResult.NumOfObjects; j++)
                                {
                                    Item item1 = queryResult.Objects[j] as Item;
                                    ModelObject[] items ={item1};
                                    string[] attrs ={"item_id", "object_name", "object_string","object_type", "Uid"};
                                    dmService.RefreshObjects(items);
                                    dmService.GetProperties(items, attrs);
                                    string object_type = item1.Object_type;


                                    
                                    //不可更新工艺图纸。
                                    #region 工艺图纸．
                                    if (puidList != null)
                                    {
                                        ed1.WriteMessage("puidList.count ="+puidList.Count);

                                        foreach (string msg in puidList)
                                        {
                                            // An entry 'name|id' blocks the update when the
                                            // document path contains name and the title item id
                                            // differs from id. With entry 'A1.dwg|P100' and a
                                            // document path ending in A1.dwg, title id P200 is
                                            // refused while P100 passes. Entries that do not split
                                            // into exactly two parts are ignored.
                                            string[] msgs = msg.Split("|".ToCharArray());
                                            if (null != msgs && msgs.Length == 2)
                                            {
                                                if (document1.Name.Contains(msgs[0]))
                                                {
                                                    //需要判断系统中的文件是否和需要修改的文件一样。
                                                    if (!item.Equals(msgs[1]))
                                                    {
                                                        //提示并锁定，无法更新该属性。
                                                        System.Windows.Forms.MessageBox.Show("当前为工艺图纸，不能更新属性!");
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Items of type TM2_TEdrawing are refused outright, even when
                                    // no puidList entry matched.
                                    if (object_type.Equals("TM2_TEdrawing"))
                                    {
                                        System.Windows.Forms.MessageBox.Show("当前为工艺图纸，不能更新属性!");
                                        return;
                                    }

                                    #endregion

                                    string realItemId = item1.Item_id;

                                    //查询ItemRevision信息。
                                    GetItemFromIdInfo itemId = new GetItemFromIdInfo();
                                    itemId.ItemId=item;

                                    GetItemFromIdInfo[] itemIds = {itemId };
                                    GetItemFromIdPref idPref=new GetItemFromIdPref();

                                    GetItemFromIdResponse gctResponse =
                                        dmService.GetItemFromId(itemIds, 1,idPref);
                                    //更新Item属性
                                    Hashtable item_attributes = new Hashtable(); 
                                    Hashtable item_v1_attributes = new Hashtable();
                                    // Only rows whose sync flag is '1' take part. A Teamcenter
                                    // value that differs from the drawing is recorded against the
                                    // CAD attribute name in item_attributes, so the later title
                                    // update writes the Teamcenter value.
                                    if (btlinfo.Btltypetable.ContainsValue("Item"))
                                    {
                                        ed1.WriteMessage("正在同步Item属性" + "\n");
                                        foreach (DictionaryEntry temp in btlinfo.Btltypetable)
                                        {
                                            if (temp.Value.ToString() == "Item" && btlinfo.Btlfromtctable[temp.Key].ToString() == "1")
                                            {
                                                string infoP = temp.Key.ToString();
                                                string value = btlinfo.Btldatatable[infoP].ToString();
                                                string tcP = btlinfo.Btltctable[infoP].ToString();
                                                ed1.WriteMessage("取属性" + tcP + "\n");
                                                string[] keys = { tcP };
                                                ServiceData result = dmService.GetProperties(items, keys);
                                                if (result.sizeOfPartialErrors() > 0)
                                                {
                                                    continue;
                                                }
                                                Teamcenter.Soa.Client.Model.Property prop = item1.GetProperty(tcP);
                                                string info = prop.StringValue.ToString();

                                                ed1.WriteMessage("TC系统中的属性" + tcP + "值为 ：" + info + "\n");
                                                if (value != info)
                                                {
                                                    ot.TableHasKey(item_attributes, infoP, info);
                                                }
                                            }
                                        }
                                    }
                                    for (int k = 0;
                                         k < gctResponse.Output.Length;
                                         k++)
                                    {
                                        ModelObject[] revs ={ gctResponse.Output[k].Item };
                                        string[] revsAttr = { "revision_list", "is_modifiable" };
                                        dmService.RefreshObjects(revs);
                                        dmService.GetProperties(revs, revsAttr);
                                        ModelObject[] revision_lists =
                                            gctResponse.Output[k].Item.Revision_list;
                                        dmService.RefreshObjects(revision_lists);
                                        ItemRevision rev = null;
                                        string realItemRevId = "";
                                        // rev is never reset on a miss, so the loop ends on the
                                        // matching revision or on the last one. The check after
                                        // the reload tells these apart, and a mismatch is only
                                        // logged, with nothing gathered for that revision.
                                        for (int l = 0; l < revision_lists.Length; l++)
                                        {
                                            string[] attrs2 = { "item_revision_id"};
                                            rev = revision_lists[l] as ItemRevision;
                                            ModelObject[] inner ={ rev };
                                            dmService.RefreshObjects(inner);
                                            dmService.GetProperties(inner, attrs2);
                                            if (rev.Item_revision_id ==itemrev)
                                            {
                                                break;
                                            }
                                        }
                                        if (rev == null)
                                        {
                                            ed1.WriteMessage("Item没有对应版本\n");
                                            return;
                                        }
                                        // The chosen revision is reloaded with its release status,
                                        // master forms and checkout state before any decision is
                                        // made.
                                        ModelObject[] inner1 = { rev };
                                        string[] statuPropNames ={"item_revision_id", "is_modifiable", "checked_out", "item_id", "release_status_list", "IMAN_master_form_rev"};
                                        dmService.RefreshObjects(inner1);
                                        dmService.GetProperties(inner1, statuPropNames);
                                        realItemRevId = rev.Item_revision_id;
                                        if(!realItemRevId.Equals(itemrev)){
                                            ed1.WriteMessage("Item[" + realItemRevId+"]没有对应["+itemrev+"]版本\n");
                                        }else{
                                            ed1.WriteMessage("Item[" + realItemRevId+"]找到对应["+itemrev+"]版本\n");
                                        
                                            Teamcenter.Soa.Client.Model.Strong.ReleaseStatus[] releaseStatus = rev.Release_status_list;
                                            // A released revision ends the whole command; values
                                            // already gathered from the item are not written.
                                            if (releaseStatus.Length > 0)
                                            {
                                                string tip = "Item ID为" + rev.Item_id + "的最新版本已发布！";
                                                System.Windows.Forms.MessageBox.Show(tip);
                                                return;
                                            }
                                            if (btlinfo.Btltypetable.ContainsValue("ItemRevision"))
                                            {
                                                ed1.WriteMessage("正在同步ItemRevision属性" + "\n");
                                                foreach (DictionaryEntry temp in btlinfo.Btltypetable)
                                                {
                                                    if (temp.Value.ToString() ==
                                                        "ItemRevision" &&
                                                        btlinfo.Btlfromtctable[
                                                            temp.Key].ToString() == "1")
                                                    {
                                                        string infoP = temp.Key.ToString();
                                                        string value =
                                                            btlinfo.Btldatatable[infoP].
                                                                ToString();
                                                        string tcP =
                                                            btlinfo.Btltctable[infoP]
                                                                .ToString();
                                                        ed1.WriteMessage("取属性" + tcP + "\n");
                                                        string[] keys ={tcP};
                                                        ServiceData result =
                                                            dmService.GetProperties(inner1,keys);
                                                        if (result.sizeOfPartialErrors() > 0)
                                                        {
                                                            continue;
                                                        }
                                                        Teamcenter.Soa.Client.Model.Property
                                                            prop = rev.GetProperty(tcP);
                                                        string info = prop.StringValue.
                                                            ToString();

                                                        ed1.WriteMessage("TC系统中的属性" + tcP +
                                                                         "值为 ：" + info + "\n");
                                                        if (value != info)
                                                        {
                                                            // The attribute named U8编码 goes to
                                                            // item_v1_attributes, which SetTitleInfo_v1 writes
                                                            // to the block '1-U8编码栏'. All other differences go
                                                            // to item_attributes for the title block itself.
                                                            if (infoP.Equals("U8编码"))
                                                            {

                                                                ot.TableHasKey
                                                                    (item_v1_attributes,
                                                                     infoP, info);
                                                            }
                                                            else
                                                            {
                                                                ot.TableHasKey(
                                                                    item_attributes,
                                                                    infoP, info);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo forminfo =
                                                new Teamcenter.Services.Strong.Core._2007_01.DataManagement.
                                                    FormInfo();
                                            Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[] forminfos
                                                = new Teamcenter.Services.Strong.Core.
                                                    _2007_01.DataManagement.FormInfo[1];
                                            ModelObject[] inner_master_forms = rev.IMAN_master_form_rev;
                                            dmService.RefreshObjects(inner_master_forms);

                                            // All 'Form' rows with sync flag '1' are compared
                                            // against each master form in turn; a partial error
                                            // while loading a property skips that row.
                                            for (int z = 0; z < inner_master_forms.Length; z++)
                                            {
                                                Teamcenter.Soa.Client.Model.Strong.Form
                                                    formk =
                                                        inner_master_forms[z] as
                                                        Teamcenter.Soa.Client.Model.Strong.
                                                            Form;

                                                if (btlinfo.Btltypetable.ContainsValue
                                                    ("Form"))
                                                {
                                                    ed1.WriteMessage("正在同步ItemRevision主表单属性" +
                                                                     "\n");
                                                    foreach (DictionaryEntry temp in
                                                        btlinfo.Btltypetable)
                                                    {
                                                        if (temp.Value.ToString() == "Form"
                                                            &&
                                                            btlinfo.
                                                                Btlfromtctable[
                                                                    temp.Key].ToString() ==
                                                            "1")
                                                        {
                                                            string infoP = temp.Key.ToString();
                                                            string value =
                                                                btlinfo.Btldatatable[infoP].
                                                                    ToString();
                                                            string tcP =
                                                                btlinfo.Btltctable[infoP]
                                                                    .ToString();
                                                            ed1.WriteMessage("取属性" + tcP +
                                                                             "\n");
                                                            string[] keys = { tcP };
                                                            ServiceData result =
                                                                dmService.GetProperties(
                                                                    inner_master_forms, keys);
                                                            if (result.sizeOfPartialErrors() >
                                                                0)
                                                            {
                                                                continue;
                                                            }
                                                            Teamcenter.Soa.Client.Model.Property
                                                                prop =
                                                                    formk.
                                                                        GetProperty(tcP);
                                                            string info =
                                                                prop.StringValue.ToString();

                                                            ed1.WriteMessage("TC系统中的属性" + tcP +
                                                                             "值为 ：" + info +
                                                                             "\n");
                                                            if (value != info)
                                                            {
                                                                ot.TableHasKey(item_attributes, infoP,info);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    // Only differing values are written back: SetTitleInfo updates
                                    // the block named Btlname and SetTitleInfo_v1 the U8 block.
                                    // break stops after the first search hit.
                                    foreach (DictionaryEntry temp in item_attributes)
                                    {
                                        ed1.WriteMessage("CAD属性:" + temp.Key.ToString() + "\t值:" + temp.Value.ToString() + "\n");
                                    }
                                    ot.SetTitleInfo(btlinfo.Btlname, item_attributes);
                                    ot.SetTitleInfo_v1("1-U8编码栏", item_v1_attributes);
                                    break;
                                }
                            }
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Reads the first line of TEMP\open_cad_info.txt as 'id|rev' into a new itemBean, then
        /// deletes the file. 'P100|A' gives ItemId P100 and ItemRev A. A missing file returns
        /// early, and a line without exactly one '|' leaves itemBean unchanged.
        /// </summary>
        public void getItemInfo()
        {
            string[] openInfo = null;

            String path = System.Environment.GetEnvironmentVariable("TEMP");

            if (null != path)
            {
                path = path + "\\open_cad_info.txt";

                if (!System.IO.File.Exists(path))
                {
                    return;
                }

                System.IO.FileStream fs = null;
                System.IO.StreamReader br = null;
                fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                if (null != fs)
                {
                    br = new System.IO.StreamReader(fs);

                    if (null != br)
                    {
                        string result = br.ReadLine();

                        openInfo = result.Split('|');
                        if (null != openInfo && openInfo.Length == 2)
                        {
                            itemBean = new ItemMsgBean();
                            itemBean.ItemId = (openInfo[0]);
                            itemBean.ItemRev = (openInfo[1]);

                        }
                        br.Close();
                    }
                    fs.Close();
                }

            }
            // If TEMP is unset, path stays null, File.Exists(null) returns false and nothing is
            // deleted. A delete failure is only reported through the shared editor.
            try
            {
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage(ex.Message);
            }



        }

        /// <summary>
        /// SET_READ_ONLY: locks the active document and opens an empty transaction. Both are
        /// disposed at the end of their using blocks, so the lock is released before the message is
        /// written.
        /// </summary>
        [CommandMethod("SET_READ_ONLY")]

        public void setReadOnly()
        {
            ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                ApplicationServices.DocumentCollection doccol = ApplicationServices.Application.DocumentManager;
                ApplicationServices.Document document1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database db = document1.Database;
                DocumentLock docLock = document1.LockDocument();
                using (docLock)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {

                    }
                }
                ed1.WriteMessage("锁定当前文档");
            }
            catch (System.SystemException)
            {

                ed1.WriteMessage("锁定文档异常");
            }
        }

        /// <summary>
        /// UPDATE_BOM_FROM_TC: takes the item id and revision from the title blocks, checks the
        /// login and finds that revision. Drawings of type TM2_TEdrawingRevision are skipped. It
        /// opens a BOM window on the item's first BOM view under the 'Latest Working' rule and
        /// flattens the child lines depth-first into BomMsgBean rows. After closing the window it
        /// writes those rows into the drawing through insertBomMXL.
        /// </summary>
        [CommandMethod("UPDATE_BOM_FROM_TC")]

        public void updateBomFromTc()
        {
            ApplicationServices.Document document1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (document1.IsReadOnly)
            {
                System.Windows.Forms.MessageBox.Show("该文件为只读，不能更新BOM!");
            }
            else
            {

                string item = null;
                string itemrev = null;

                ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                ArrayList btlVec = new ArrayList();

                OriginReadXml xml = new OriginReadXml();

                btlVec = xml.OriginReadBTLXML(xmlpath);
                OriginTool ot = new OriginTool();
                for (int i = 0; i < btlVec.Count; i++)
                {
                    OriginBTL btlinfo = (OriginBTL)btlVec[i];
                    ed1.WriteMessage("标题栏块参照名称：" + btlinfo.Btlname + "\n");
                    ed1.WriteMessage("标题栏详细信息:\n");
                    foreach (System.Collections.DictionaryEntry temp in btlinfo.Btldatatable)
                    {
                        ed1.WriteMessage("CAD属性名：" + temp.Key + "\tCAD属性值:" + temp.Value + "\tTC属性名:" + btlinfo.Btltctable[temp.Key] + "\tTC系统类型:" + btlinfo.Btltypetable[temp.Key] + "\t可写：" + btlinfo.Btlwritetable[temp.Key] + "\t可同步:" + btlinfo.Btlfromtctable[temp.Key] + "\n");
                    }
                }
                // Every block with both mappings overwrites item and itemrev with its non-blank
                // values, so later blocks win and a blank value keeps the earlier one. Blocks P1/A
                // followed by P2 with a blank revision give item P2 with revision A.
                for (int i = 0; i < btlVec.Count; i++)
                {
                    OriginBTL btlinfo = (OriginBTL)btlVec[i];
                    //查找标题栏中item_id和item_revision_id对应的cad属性名
                    object item_id = ot.getKeyFromValue(btlinfo.Btltctable, "item_id");
                    object item_revision_id = ot.getKeyFromValue(btlinfo.Btltctable, "item_revision_id");
                    if (item_id == null)
                    {
                        ed1.WriteMessage("系统没有找到item_id所对应的图纸信息，系统中断\n");
                    }
                    else if (item_revision_id == null)
                    {
                        ed1.WriteMessage("系统没有找到item_revision_id所对应的图纸信息，系统中断\n");
                    }
                    else
                    {
                        if (!btlinfo.Btldatatable[item_id].ToString().Trim().Equals(""))
                        {
                            item = btlinfo.Btldatatable[item_id].ToString();
                        }
                        if (!btlinfo.Btldatatable[item_revision_id].ToString().Trim().Equals(""))
                        {
                            itemrev = btlinfo.Btldatatable[item_revision_id].ToString();
                        }
                    }

                }
                // If no block supplied both values, the command ends before any login check or
                // server call.
                if (item == null || itemrev == null)
                {
                    System.Windows.Forms.MessageBox.Show("没有找到对象的信息，结束BOM更新！", "提示");
                }
                else
                {

                    if (loginuser != null)
                    {
                        hadlogin = true;
                    }
                    else
                    {
                        login();
                    }
                    // When login() had to be shown, hadlogin is still false on this run, so the
                    // user is told to log in again and the command ends.
                    if (!(hadlogin))
                    {
                        ed1.WriteMessage("请重新登录" + "\n");
                    }
                    else
                    {
                        OriginTool mxlTool = new OriginTool();
                        SavedQueryResults queryResult = ot.getSearchItem(item);
                        if (queryResult == null || queryResult.NumOfObjects < 1)
                        {
                            ed1.WriteMessage("没有找到对应的[ ItemID = " + item + " ItemRevsionID = " + itemrev + " ]的零组件版本" + "\n");
                        }
                        else
                        {
                            ed1.WriteMessage("找到的零组件数量为 = " + queryResult.NumOfObjects + "\n");
                            DataManagementService dmService = DataManagementService.getService(Session.getConnection());
                            GetItemFromIdInfo itemId = new GetItemFromIdInfo();
                            itemId.ItemId=item;
                            GetItemFromIdInfo[] itemIds ={ itemId };
                            GetItemFromIdPref idPref=new GetItemFromIdPref();
                            GetItemFromIdResponse gctResponse = dmService.GetItemFromId(itemIds, 1,idPref);
                            ItemRevision rev = null;
                            for (int j = 0; j < gctResponse.Output.Length; j++)
                            {
                                ModelObject []props ={ gctResponse.Output[j].Item };
                                string[] attr ={"revision_list", "is_modifiable"};
                                dmService.RefreshObjects(props);
                                dmService.GetProperties(props, attr);
                                ModelObject[] revision_lists = gctResponse.Output[j].Item.Revision_list;
                                dmService.RefreshObjects(revision_lists);
                                string realItemRevId = "";
                                // rev is reset after each miss, so it is non-null only when
                                // revision_list holds the title revision. With several outputs,
                                // the last one's result counts.
                                for (int l = 0; l < revision_lists.Length; l++)
                                {
                                    string[] attrs2 ={"item_revision_id"};
                                    rev = revision_lists[l] as ItemRevision;
                                    ModelObject[] items ={ rev };
                                    dmService.RefreshObjects(items);
                                    dmService.GetProperties(items, attrs2);
                                    realItemRevId = rev.Item_revision_id;
                                    if (realItemRevId.Equals(itemrev))
                                    {
                                        break;
                                    }
                                    rev = null;
                                }
                            }
                            if (rev != null)
                            {
                                DataManagementService dataMService = DataManagementService.getService(Session.getConnection());
                                System.Collections.Generic.List<ModelObject> mos = new System.Collections.Generic.List<ModelObject>();
                                mos.Add(rev);
                                dataMService.RefreshObjects(mos.ToArray());
                                dataMService.GetProperties(mos.ToArray(), new string[] { "items_tag", "object_type" });
                                Item tcItem = rev.Items_tag;
                                string objectType = rev.Object_type;

                                // Drawings of type TM2_TEdrawingRevision do not get their BOM
                                // table rebuilt, and nothing is reported in that case.
                                if (!objectType.Equals("TM2_TEdrawingRevision"))
                                {//工艺图纸暂不更新 BOM
                                    mos.Clear();
                                    mos.Add(tcItem);
                                    dataMService.GetProperties(mos.ToArray(), new string[] { "bom_view_tags" });
                                    ModelObject[] objs = tcItem.Bom_view_tags;
                                
                                    // Only the first BOM view of the item is used below; an item
                                    // without any BOM view stops here with a message.
                                    if (objs == null || objs.Length < 1)
                                    {
                                        ed1.WriteMessage("没有找到BOMVIEW " + "\n");
                                        System.Windows.Forms.MessageBox.Show("没有找到BOMVIEW，结束BOM更新！", "提示");
                                    }
                                    else
                                    {
                                        StructureManagementService smService = StructureManagementService.getService(Session.getConnection());
                                        RevisionRuleInfo latestRevRuleInfo = null;
                                        // All revision rules are fetched, and their names are
                                        // loaded in one batch before matching.
                                        GetRevisionRulesResponse ruleResponse = smService.GetRevisionRules();
                                        if (ruleResponse == null || ruleResponse.Output.Length < 1)
                                        {
                                            ed1.WriteMessage("没有找到版本规则 " + "\n");
                                        }
                                        else
                                        {
                                            mos.Clear();
                                            for (int j = 0; j < ruleResponse.Output.Length; j++)
                                            {
                                                mos.Add(ruleResponse.Output[j].RevRule);
                                            }
                                            dataMService.RefreshObjects(mos.ToArray());
                                            dataMService.GetProperties(mos.ToArray(), new string[] { "object_name" });
                                            for (int j = 0; j < ruleResponse.Output.Length; j++)
                                            {
                                                RevisionRuleInfo ruleInfo = ruleResponse.Output[j];
                                                // The rule named exactly 'Latest Working' is used;
                                                // if several match, the last one in the response
                                                // wins.
                                                if (ruleInfo.RevRule.Object_name.Equals("Latest Working"))
                                                {
                                                    latestRevRuleInfo = ruleInfo;
                                                }
                                            }
                                            if (latestRevRuleInfo == null)
                                            {
                                                ed1.WriteMessage("没有找到latestRevRuleInfo " + "\n");
                                            }
                                            else
                                            {
                                                PSBOMView view = objs[0] as PSBOMView;

                                                dmService.RefreshObjects(new ModelObject[] { view, tcItem, rev });
                                                CreateBOMWindowsInfo[] createInfo = new CreateBOMWindowsInfo[1];
                                                CreateBOMWindowsInfo info = new CreateBOMWindowsInfo();
                                                info.ActiveAssemblyArrangement = null;
                                                info.BomView = view;
                                                info.Item = tcItem;
                                                info.ItemRev = rev;
                                                info.ObjectForConfigure = null;
                                                // No date, end item, override folder entry or unit
                                                // number narrows the configuration, so the revision
                                                // rule alone decides which child revisions the
                                                // window shows.
                                                info.RevRuleConfigInfo.Props.Date = new DateTime();
                                                info.RevRuleConfigInfo.Props.EndItem = null;
                                                info.RevRuleConfigInfo.Props.EndItemRevision = null;
                                                OverrideInfo overrideInfo = new OverrideInfo();
                                                overrideInfo.Folder = null;
                                                overrideInfo.RuleEntry = null;
                                                info.RevRuleConfigInfo.Props.OverrideFolders = new OverrideInfo[] { overrideInfo };
                                                info.RevRuleConfigInfo.Props.Today = false;
                                                info.RevRuleConfigInfo.Props.UnitNo = 0;
                                                info.RevRuleConfigInfo.RevRule = latestRevRuleInfo.RevRule;
                                                createInfo[0] = info;
                                                // One window is requested; a null or empty response
                                                // stops with a message.
                                                CreateBOMWindowsResponse response = smService.CreateBOMWindows(createInfo);
                                                if (response == null || response.Output.Length < 1)
                                                {
                                                    ed1.WriteMessage("创建BOM失败" + "\n");
                                                    System.Windows.Forms.MessageBox.Show("创建BOM失败，结束BOM更新！", "提示");
                                                }
                                                else
                                                {
                                                    // The window and its top line come from the first
                                                    // output. The window is closed in both branches once
                                                    // the lines have been read.
                                                    BOMWindow[] windows = new BOMWindow[1];
                                                    BOMWindow window = response.Output[0].BomWindow;
                                                    windows[0] = window;
                                                    BOMLine topLine = response.Output[0].BomLine;

                                                    mos.Clear();
                                                    mos.Add(topLine);
                                                    dmService.RefreshObjects(new ModelObject[] { topLine });

                                                    dataMService.GetProperties(mos.ToArray(), new string[] { "bl_child_lines", "bl_child_item", "bl_all_child_lines", "bl_line_object" });
                                                    ModelObject[] boms = topLine.Bl_child_lines;
                                                    if (boms == null || boms.Length < 1)
                                                    {
                                                        ed1.WriteMessage("没有BOM结构" + "\n");
                                                        smService.CloseBOMWindows(windows);
                                                        System.Windows.Forms.MessageBox.Show("没有BOM结构，结束BOM更新！", "提示");
                                                    }
                                                    else
                                                    {
                                                        List<BomMsgBean> bomMsgList = new List<BomMsgBean>();
                                                        ed1.WriteMessage("得到的ChildLines的数量：=" + boms.Length + "\n");
                                                        // Numbering starts at 1 and is shared through the
                                                        // recursion by ref, so rows are numbered in the
                                                        // order they are visited.
                                                        int index = 1;
                                                        getBomStruct(dmService, ref index, topLine, bomMsgList);
                                                        for (int j = 0; j < bomMsgList.Count; j++)
                                                        {
                                                            BomMsgBean bomMsgBean = (BomMsgBean)bomMsgList[j];
                                                            ed1.WriteMessage(bomMsgBean.toString());
                                                        }
                                                        smService.CloseBOMWindows(windows);
                                                        // If writing the table into the drawing fails, the
                                                        // command ends without a message; success is
                                                        // announced in a message box.
                                                        if (!mxlTool.insertBomMXL(bomMsgList))
                                                            return;
                                                        ed1.WriteMessage("明细表结构创建完毕" + "\n");
                                                        System.Windows.Forms.MessageBox.Show("明细表结构创建完毕，BOM更新完成！", "提示");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the BOM depth-first: every child is appended before its descendants and numbered
        /// from the shared index. Leaf lines get their item id as CodeNo; lines with children get
        /// an empty CodeNo and are then expanded. A top line with A (children A1 and A2) and B
        /// yields 1 A, 2 A1, 3 A2, 4 B, with CodeNo empty only for A.
        /// </summary>
        private void getBomStruct(DataManagementService dmService, ref int index, BOMLine topBomline,
                               List<BomMsgBean> bomMsgList)
        {
            DataManagementService refreshDmService = dmService;
            refreshDmService.RefreshObjects(new ModelObject[] { topBomline });

            DataManagementService propDmService = dmService;

            // The child-line properties of the parent are loaded in one request before
            // Bl_child_lines is read.
            propDmService.GetProperties(new ModelObject[] { topBomline },
                new string[] { "bl_child_lines", "bl_child_item", "bl_all_child_lines", "bl_line_object" }); //性能优化，一次请求属性值

            ModelObject[] childs = topBomline.Bl_child_lines;
            if (childs == null || childs.Length < 1)
            {
                return;
            }
            else
            {    

                dmService.RefreshObjects(childs);
                DataManagementService attrDmService = dmService;
                // Names, quantities, remarks and each child's own child lines are loaded for all
                // siblings at once, so the leaf test below needs no extra request.
                attrDmService.GetProperties(childs,
                    new string[] {"bl_item_item_id", "bl_rev_object_name", "bl_quantity", "JK8Remark", "JK8Remark","bl_child_lines" });//性能优化，一次请求属性值

                for (int j = 0; j < childs.Length; j++)
                {
                    string indexStr = "";
                    string codeNoStr = "";
                    string nameStr = "";
                    string quantityStr = "";
                    string materialStr = "";
                    string zhonglingStr = "";
                    string zongzhongStr = "";
                    string noteStr = "";

                    BOMLine cline = childs[j] as BOMLine;
                    indexStr = string.Format("{0}", index++);
                    nameStr = cline.Bl_rev_object_name;
                    // Quantity and remarks use displayable values, so they arrive as text
                    // formatted by the server. Material and note both come from JK8Remark, and the
                    // two weight fields stay empty.
                    quantityStr = cline.GetPropertyDisplayableValue("bl_quantity");
                    materialStr = cline.GetPropertyDisplayableValue("JK8Remark");
                    noteStr = cline.GetPropertyDisplayableValue("JK8Remark");
                    BomMsgBean usrbean = new BomMsgBean();
                    usrbean.Index = indexStr;
                    usrbean.Name = nameStr;
                    usrbean.Quantity = quantityStr;
                    usrbean.Material = materialStr;
                    usrbean.Note = noteStr;
                    usrbean.Zhongliang = zhonglingStr;
                    usrbean.Zongzhong = zongzhongStr;
                    bomMsgList.Add(usrbean);

                    // A line counts as a leaf when its loaded child list is null or empty; only
                    // then is its item id recorded.
                    if (cline.Bl_child_lines == null || cline.Bl_child_lines.Length < 1)
                    {
                        usrbean.CodeNo = cline.Bl_item_item_id;
                    }
                    else
                    {
                        usrbean.CodeNo = "";
                        getBomStruct(dmService, ref index, cline, bomMsgList);
                    }

                }
            }
        }


        /// <summary>
        /// MXL_TEST: for block definitions named mxl and mxn, scans the current space for
        /// references with that exact name and prints their insertion points. An mxl reference also
        /// has RemoveField called on it.
        /// </summary>
        [CommandMethod("MXL_TEST")]
        public bool insertBomMXL()
        {
            bool flag = false;
            String modelBlockMxl = "mxl";
            String modelBlockMxn = "mxn";

            Database mDb = HostApplicationServices.WorkingDatabase;
            ed = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction transaction = mDb.TransactionManager.StartTransaction())
            {
                BlockTable mBlkTable = transaction.GetObject(mDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                //明细表
                ed.WriteMessage("获取明细栏 mxl " + "\n");
                // The current space is scanned only when the block table holds a definition with
                // that name.
                if (mBlkTable.Has(modelBlockMxl))
                {

                    BlockTableRecord blockRec_2 = transaction.GetObject(mDb.CurrentSpaceId,
                                                                           OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId ij in blockRec_2)
                    {
                        Entity ent = transaction.GetObject(ij, OpenMode.ForRead) as Entity;
                        // Comparing the type name matches the BlockReference class itself, not
                        // classes derived from it.
                        if (ent.GetType().Name == "BlockReference")
                        {
                            BlockReference bRef = (BlockReference)ent;
                            if (bRef.Name == modelBlockMxl)
                            {
                                Point3d position = bRef.Position;
                                ed.WriteMessage("X=" + position.X + " | Y=" + position.Y + " | Z=" +
                                                position.Z + "\n");
                                bRef.RemoveField();
                            }

                        }
                    }
                }
                //明细栏文本
                ed.WriteMessage("获取明细栏 mxn " + "\n");
                if (mBlkTable.Has(modelBlockMxn))
                {
                    BlockTableRecord blockRec_2 = transaction.GetObject(mDb.CurrentSpaceId,
                                                                           OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId ij in blockRec_2)
                    {
                        Entity ent = transaction.GetObject(ij, OpenMode.ForRead) as Entity;
                        if (ent.GetType().Name == "BlockReference")
                        {
                            BlockReference bRef = (BlockReference)ent;
                            if (bRef.Name == modelBlockMxn)
                            {
                                Point3d position = bRef.Position;
                                ed.WriteMessage("X=" + position.X + " | Y=" + position.Y + " | Z=" +
                                                position.Z + "\n");
                            }

                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Turns the detail rows into a BOM under parentRev. Each row yields a child revision: a
        /// new item is created when its id is absent; otherwise the last revision of the existing
        /// item is used and its master form updated. Every BOM view revision of the parent is then
        /// checked out, and CreateOrUpdateRelativeStructure receives the children in row order with
        /// their bomline attributes. Returns false on a missing item_id mapping, missing rights, an
        /// already checked-out BOM view, a checkout error or a failed structure call.
        /// </summary>
        public Boolean CreateBomStructure(
        ItemRevision parentRev,
        Dataset parent_ds,
        List<OriginMXL> bom_Vec, Teamcenter.Soa.Client.Model.Strong.Folder folder)
        {
            DataManagementService dmService = DataManagementService.getService(Session.getConnection());
            ZwSoft.ZwCAD.EditorInput.Editor ed1 = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            Reservation rService = ReservationService.getService(Session.getConnection());
            ed1.WriteMessage("bom_Vec size:" + bom_Vec.Count + "\n");
            OriginReadXml xml = new OriginReadXml();
            OriginTypeRule rule = xml.OriginReadRuleXML(xmlpath);
            // revVec is parallel to bom_Vec: entry i holds the revision for detail row i and
            // becomes child i of the structure.
            ItemRevision[] revVec = new ItemRevision[bom_Vec.Count];
            ed1.WriteMessage("revVec size:" + revVec.Length + "\n");
            //根据bom遍历获取bom新创建的零组件或版本。
            for (int i = 0; i < bom_Vec.Count; i++)
            {
                OriginMXL item = bom_Vec[i];
                OriginTool ot = new OriginTool();
                // A row without an item_id mapping ends the whole build before any BOM change.
                if (ot.getKeyFromValue(item.Mxltctable, "item_id") == null)
                {
                    ed1.WriteMessage("明细栏中没有配置item_id\n");
                    return false;
                }
                String item_id = item.Mxldatatable[ot.getKeyFromValue(item.Mxltctable, "item_id")].ToString();
                SavedQueryResults qresponse = ot.getSearchItem(item_id);
                // No item with this id exists, so one is created with the type chosen by
                // getItemType from the rule XML. It gets the row's id, a generated revision id and
                // the row's object_name when that is mapped.
                if (qresponse.NumOfObjects == 0)
                {
                    Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties itemProp = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties();
                    Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateItemsResponse response = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.CreateItemsResponse();
                    DataManagement dataadapter = new DataManagement();
                    String itemType = ot.getItemType(item, rule);
                    Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemIdsAndInitialRevisionIds[] itemIdsAndrev = dataadapter.generateItemIds(1, itemType);
                    Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemCreationRelatedInfoResponse infoResponse =
                        dmService.GetItemCreationRelatedInfo(itemType, null);
                    string[] strForm = new string[infoResponse.FormAttrs.Length];
                    for (int j = 0; j < infoResponse.FormAttrs.Length; j++)
                    {
                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormAttributesInfo formAttr = infoResponse.FormAttrs[j];

                        strForm[j] = formAttr.FormType;
                    }
                    Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties[] itemProps = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties[itemIdsAndrev.Length];
                    Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties tempProp = new Teamcenter.Services.Strong.Core._2006_03.DataManagement.ItemProperties();
                    for (int k = 0; k < itemIdsAndrev.Length; k++)
                    {

                        ed1.WriteMessage("start Create form in cache!\n");
                        // createForms reads the first two form types, so the item type must report
                        // at least two.
                        ModelObject[] cacheData = dataadapter.createForms(
                            itemIdsAndrev[k].NewItemId, strForm[0], itemIdsAndrev[k].NewRevId, strForm[1], null, false);
                        ed1.WriteMessage("Create form in cache sucessful!\n");
                        ed1.WriteMessage("set item properties!\n");

                        tempProp.ClientId = "";
                        tempProp.ItemId = item_id;
                        tempProp.RevId = itemIdsAndrev[k].NewRevId;
                        if (item.Mxltctable.ContainsValue("object_name"))
                            tempProp.Name = item.Mxldatatable[ot.getKeyFromValue(item.Mxltctable, "object_name")].ToString();
                        else
                            tempProp.Name = "";
                        tempProp.Type = itemType;
                        tempProp.Description = "";
                        tempProp.Uom = "EA";
                        itemProps[k] = tempProp;

                    }

                   
                    try
                    {
                        ed1.WriteMessage("start item create!\n");
                        // Items are created in the given folder when there is one, otherwise with
                        // no folder.
                        if (folder == null)
                            response = dmService.CreateItems(itemProps, null, "");
                        else
                            response = dmService.CreateItems(itemProps, folder, "");
                        ed1.WriteMessage("create Items: " + item_id + "sucessful!\n");
                        ItemRevision outrev = null;
                        Item outIe = null;
                        for (int j = 0; j < response.Output.Length; j++)
                        {
                            outrev = response.Output[j].ItemRev;
                            outIe = response.Output[j].Item;
                        }
                        revVec[i] = outrev;

                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo forminfo = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo();
                        ModelObject[] forms1 = null;
                        ModelObject[] itemrev ={ outrev };
                        string[] attrs ={ "IMAN_master_form_rev", "is_modifiable", "item_revision_id" };
                        dmService.RefreshObjects(itemrev);
                        dmService.GetProperties(itemrev, attrs);

                        // Master form values are written only when the new revision is modifiable.
                        // Every 'Form' row with BOM flag '0' and update flag '1' is sent
                        // unchanged, one form per call.
                        if (outrev.Is_modifiable)
                        {
                            try
                            {
                                forms1 = outrev.IMAN_master_form_rev;

                                ed1.WriteMessage("get_IMAN_master_form_rev sucessful!\n");
                            }
                            catch (NotLoadedException e)
                            {
                                ed1.WriteMessage(e.Message);
                            }
                            Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[] formInfos = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[forms1.Length];
                            for (int j = 0; j < forms1.Length; j++)
                            {
                                Teamcenter.Soa.Client.Model.Strong.Form formk = forms1[j] as Teamcenter.Soa.Client.Model.Strong.Form;
                                Hashtable attribute = new Hashtable();
                                if (item.Mxltypetable.ContainsValue("Form"))
                                {
                                    foreach (DictionaryEntry temp in item.Mxltypetable)
                                    {
                                        if (temp.Value.ToString() == "Form" && item.Mxlisbomtable[temp.Key].ToString() == "0" && item.Mxlupdatetable[temp.Key].ToString() == "1")
                                        {
                                            string key = temp.Key.ToString();
                                            string value = item.Mxldatatable[key].ToString();
                                            string tcKey = item.Mxltctable[key].ToString();
                                            string[] temps = new string[1];
                                            temps[0] = "";
                                            temps[0] = value;
                                            attribute.Add(tcKey, temps);
                                        }
                                    }
                                }
                                forminfo.AttributesMap = attribute;
                                forminfo.ClientId = "1";
                                forminfo.Description = "";
                                forminfo.FormObject = formk;
                                forminfo.Name = item_id + "/" + outrev.Item_revision_id;
                                forminfo.ParentObject = null;
                                forminfo.RelationName = "IMAN_master_form";
                                forminfo.SaveDB = true;
                                forminfo.FormType = "ItemRevision Master";
                                formInfos[j] = forminfo;
                                try
                                {

                                    CreateOrUpdateFormsResponse response1 =
                                        dmService.CreateOrUpdateForms(
                                            new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[] { forminfo });
                                    ed1.WriteMessage("update form attributes sucessful!\n");
                                }
                                catch (Schemas.Soa._2006_03.Exceptions.ServiceException e)
                                {
                                    ed1.WriteMessage(e.Message);
                                }

                            }
                        }
                    }
                    catch (Schemas.Soa._2006_03.Exceptions.ServiceException e)
                    {
                        ed1.WriteMessage(e.Message);
                    }
                }
                else
                {
                    // Existing item: outrev ends as the last entry of revision_list in the last
                    // output, so revisions A, B and C give C. That revision becomes the child.
                    ItemRevision outrev = null;
                    //最新版本情况;
                    for (int j = 0; j < qresponse.NumOfObjects; j++)
                    {
                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemFromIdInfo[] infos = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemFromIdInfo[1];
                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemFromIdInfo info = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemFromIdInfo();
                        info.ItemId = item_id;
                        infos[0] = info;
                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemFromIdPref idPref = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemFromIdPref();
                        Teamcenter.Services.Strong.Core._2007_01.DataManagement.GetItemFromIdResponse infoResponse = dmService.GetItemFromId(infos, 1, idPref);
                        for (int r = 0; r < infoResponse.Output.Length; r++)
                        {
                            ModelObject[] revs ={ infoResponse.Output[r].Item };
                            string[] props ={ "revision_list", "object_name", "item_revision" };
                            dmService.RefreshObjects(revs);
                            dmService.GetProperties(revs, props);
                            ModelObject[] revision_lists =
                                infoResponse.Output[r].Item.Revision_list;
                            dmService.RefreshObjects(revision_lists);

                            for (int p = 0; p < revision_lists.Length; p++)
                            {
                                outrev = revision_lists[p] as ItemRevision;

                            }
                        }

                    }

                    revVec[i] = outrev;
                    Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo forminfo = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo();
                    Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[] forminfos = new Teamcenter.Services.Strong.Core._2007_01.DataManagement.FormInfo[1];

                    ModelObject[] itemrev ={ outrev };
                    string[] attrs ={ "IMAN_master_form_rev", "is_modifiable", "item_revision_id", "date_released", "item_id","release_status_list" };
                    dmService.RefreshObjects(itemrev);
                    dmService.GetProperties(itemrev, attrs);
                    Teamcenter.Soa.Client.Model.Strong.ReleaseStatus[] stauses = outrev.Release_status_list;
                    // A released or non-modifiable revision is only reported, and the row still
                    // becomes a child. A modifiable one gets its master forms updated, with the
                    // user asked before a non-empty differing value is overwritten.
                    if (stauses.Length > 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Item ID为" + outrev.Item_id + "的最新版本已发布！");
                    }
                    else if (!outrev.Is_modifiable)
                    {
                        System.Windows.Forms.MessageBox.Show("当前用户对Item ID为" + outrev.Item_id + "无权修改或该Item最新版本已发布");
                    }
                    else if (outrev.Is_modifiable)
                    {
                        ed1.WriteMessage("is_modifiable!\n");
                        ModelObject[] forms = outrev.IMAN_master_form_rev;
                        ed1.WriteMessage("get_IMAN_master_form_rev sucessful!\n");
                        for (int j = 0; j < forms.Length; j++)
                        {
                            Boolean isDefault = false;
                            Teamcenter.Soa.Client.Model.Strong.Form form = forms[j] as Teamcenter.Soa.Client.Model.Strong.Form;
                            String[] keys = new string[1];
                            string itemid = ((Teamcenter.Soa.Client.Model.Strong.BusinessObject)outrev).Object_string;
                            Hashtable attribute = new Hashtable();
                            if (item.Mxltypetable.ContainsValue("Form"))
                            {
                                foreach (DictionaryEntry temp in item.Mxltypetable)
                                {
                                    if (temp.Value.ToString() == "Form" && item.Mxlisbomtable[temp.Key].ToString() == "0" && item.Mxlupdatetable[temp.Key].ToString() == "1")
                                    {
                                        string key = temp.Key.ToString();
                                        string value = item.Mxldatatable[key].ToString();
                                        string tcKey = item.Mxltctable[key].ToString();
                                        ed1.WriteMessage("取属性" + tcKey + "\n");
                                        keys[0] = tcKey;
                                        ServiceData result = dmService.GetProperties(forms, keys);
                                        if (result.sizeOfPartialErrors() > 0)
                                        {
                                            continue;
                                        }
                                        Teamcenter.Soa.Client.Model.Property prop = forms[j].GetProperty(tcKey);
                                        //对比图纸中和系统中属性的值是否一样，不一样需要判断系统中的属性值是否为空，为空直接就赋值为图纸中属性值，不为空询问是否覆盖。
                                        if (value != prop.StringValue)
                                        {
                                            if (prop.StringValue == "")
                                            {
                                                isDefault = true;
                                            }
                                            else
                                            {
                                                string tip = "当前明细栏图纸:" + key + "属性值" + value + "与系统内:" + tcKey + "属性值" + prop.StringValue + "不一致,是否覆盖系统内属性?";
                                                System.Windows.Forms.DialogResult result1 = System.Windows.Forms.MessageBox.Show(tip, "提示", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                                                if (result1 == System.Windows.Forms.DialogResult.Yes)
                                                {
                                                    isDefault = true;
                                                }
                                            }
                                            string[] temps = { "" };
                                            if (isDefault)
                                                temps[0] = value;
                                            else
                                                temps[0] = prop.StringValue;
                                            ed1.WriteMessage(tcKey + ":" + temps[0] + "\n");
                                            attribute.Add(tcKey, temps);
                                            keys[0] = "";
                                        }
                                    }
                                }
                            }
                            forminfo.AttributesMap = attribute;
                            forminfo.ClientId = "";
                            forminfo.Description = "";
                            forminfo.FormObject = form;
                            forminfo.Name = item_id + "/" + outrev.Item_revision_id;
                            forminfo.ParentObject = null;
                            forminfo.RelationName = "IMAN_master_form";
                            forminfo.SaveDB = true;
                            forminfo.FormType = "ItemRevision Master";
                            forminfos[0] = forminfo;
                            try
                            {
                                CreateOrUpdateFormsResponse response =
                                    dmService.CreateOrUpdateForms(
                                        forminfos);
                            }
                            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.SoaException e)
                            {

                                ed1.WriteMessage(e.Message);
                            }
                        }

                    }
                }

            }

            StructureManagementService service = StructureManagementService.getService(Session.getConnection());

            Teamcenter.Services.Strong.Cad._2007_12.StructureManagement.CreateOrUpdateRelativeStructureInfo2 createInfo = new Teamcenter.Services.Strong.Cad._2007_12.StructureManagement.CreateOrUpdateRelativeStructureInfo2();
            Teamcenter.Services.Strong.Cad._2007_12.StructureManagement.CreateOrUpdateRelativeStructureInfo2[] createInfos = new Teamcenter.Services.Strong.Cad._2007_12.StructureManagement.CreateOrUpdateRelativeStructureInfo2[1];
            Teamcenter.Services.Strong.Cad._2007_12.StructureManagement.CreateOrUpdateRelativeStructurePref2 createPref = new Teamcenter.Services.Strong.Cad._2007_12.StructureManagement.CreateOrUpdateRelativeStructurePref2();


            ed1.WriteMessage("开始准备pse属性列\n");
            Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.RelativeStructureChildInfo[] childInfoVec = new Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.RelativeStructureChildInfo[revVec.Length];
            ed1.WriteMessage("childInfoVec size:" + childInfoVec.Length + "\n");
            Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.AttributesInfo[] attributeInfo = new Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.AttributesInfo[4];
            for (int i = 0; i < revVec.Length; i++)
            {
                OriginMXL item = bom_Vec[i];
                OriginTool ot = new OriginTool();
                String item_id = item.Mxldatatable[ot.getKeyFromValue(item.Mxltctable, "item_id")].ToString();
                ed1.WriteMessage("处理" + item_id + "...\n");
                //统计bomLineProp的个数；
                int n = 0;
                // The first pass counts this row's 'bomline' attributes with BOM flag '1' and
                // update flag '1' to size the array. The second pass fills it in the same
                // enumeration order, which holds because the Hashtable is not changed in between.
                // A quantity row and a remark row give two AttributesInfo entries.
                if (item.Mxltypetable.ContainsValue("bomline"))
                {
                    foreach (DictionaryEntry temp in item.Mxltypetable)
                    {
                        if (temp.Value.ToString() == "bomline" && item.Mxlisbomtable[temp.Key].ToString() == "1" && item.Mxlupdatetable[temp.Key].ToString() == "1")
                        {
                            n++;
                        }
                    }
                }

                Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.RelativeStructureChildInfo infoTemp = new Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.RelativeStructureChildInfo();
                Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.RelOccInfo relLineTemp = new Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.RelOccInfo();
                attributeInfo = new Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.AttributesInfo[n];
                if (item.Mxltypetable.ContainsValue("bomline"))
                {
                    n = 0;
                    foreach (DictionaryEntry temp in item.Mxltypetable)
                    {
                        if (temp.Value.ToString() == "bomline" && item.Mxlisbomtable[temp.Key].ToString() == "1" && item.Mxlupdatetable[temp.Key].ToString() == "1")
                        {
                            string key = temp.Key.ToString();
                            string value = item.Mxldatatable[key].ToString();
                            string tcKey = item.Mxltctable[key].ToString();
                            Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.AttributesInfo attinfo = new Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.AttributesInfo();
                            attinfo.Name = tcKey;
                            attinfo.Value = value;
                            attributeInfo[n] = attinfo;
                            n++;
                        }
                    }
                }

                relLineTemp.AttrsToSet = attributeInfo;
                // Each child is the revision found or created for the same row index.
                infoTemp.Child = revVec[i];
                infoTemp.OccInfo = relLineTemp;
                childInfoVec[i] = infoTemp;
                
            }
            // Every attribute that will be set on each occurrence is logged before the structure
            // call.
            for (int j = 0; j < childInfoVec.Length; j++)
            {
                for (int k = 0; k < childInfoVec[j].OccInfo.AttrsToSet.Length; k++)
                {
                    ed1.WriteMessage("====" + childInfoVec[j].OccInfo.AttrsToSet[k].Name + ":" + childInfoVec[j].OccInfo.AttrsToSet[k].Value + "====\n");
                }

            }
            createInfo.ChildInfo = childInfoVec;
            createInfo.Parent = parentRev;
           
            // Precise false asks for an imprecise structure under the parent revision, with the
            // child list in detail-row order.
            createInfo.Precise = false;
            createInfos[0] = createInfo;
            ModelObject[] properties ={parentRev};
            string[] propertiesNames = { "structure_revisions" };
            dmService.RefreshObjects(properties);
            ServiceData servicedata = dmService.GetProperties(properties, propertiesNames);
            PSBOMViewRevision bomViewRev = null;
            PSBOMView bomView = null;
            try
            {
                // Every BOM view revision of the parent must be modifiable and not checked out.
                // Each is checked out in turn, and any refusal or partial error returns false.
                // bomViewRev ends as the last one, which is the only one checked in later.
                for (int i = 0; i < parentRev.Structure_revisions.Length; i++)
                {
                    ed1.WriteMessage("开始签出Bomview revision" + "\n");
                    bomViewRev = parentRev.Structure_revisions[i];
                    ModelObject[] mos= {bomViewRev};
                    string[] propsNames ={ "is_modifiable","object_string","checked_out"};
                    dmService.RefreshObjects(mos);
                    dmService.GetProperties(mos, propsNames);
                    if (!bomViewRev.Is_modifiable)
                    {
                        System.Windows.Forms.MessageBox.Show("无权修改BOM！");
                        return false;
                    }
                    if (bomViewRev.Checked_out.Equals("Y"))
                    {
                        System.Windows.Forms.MessageBox.Show("BOM已经签出，请确认签入后再执行本操作！");
                        return false;
                    }
                    string bvrName = bomViewRev.Object_string;
                    ed1.WriteMessage("bvr_name=" + bvrName + "\n");
                    ModelObject[] item11 = { bomViewRev };
                    servicedata = rService.Checkout(item11, "", "");
                    if (servicedata.sizeOfPartialErrors() > 0)
                    {
                        ed1.WriteMessage("checkout bom returned a partial error.");
                        return false;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed1.WriteMessage(e.Message);
            }

            ed1.WriteMessage("开始创建Bom\n");
            try
            {
                // 'view' is passed as the BOM view type. On any exception the last checked-out BOM
                // view revision is checked in and false is returned.
                CreateOrUpdateRelativeStructureResponse response = service.CreateOrUpdateRelativeStructure(createInfos, "view", true, createPref);
                ed1.WriteMessage("Bom创建成功\n");
            }
            catch (System.Exception e)
            {
                ed1.WriteMessage(e.Message);
                if (bomViewRev != null)
                    rService.Checkin(new ModelObject[] { bomViewRev });
                return false;
            }

            // After a successful build the BOM view revision is checked in; a failed checkin is
            // only logged and the method still returns true.
            if (bomViewRev != null)
            {
                ModelObject[] item = (new ModelObject[] { bomViewRev });
                try
                {
                    rService.Checkin(item);
                    ed1.WriteMessage("Bomview 签入成功!\n");
                }
                catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
                {
                    ed1.WriteMessage(e.Message);
                }
            }

            return true;


        }



        /// <summary>
        /// These wrappers route click events to the LOGIN, OPEN_FROM_TC, SAVE_TO_TC and LOGOUT
        /// command methods.
        /// </summary>
        private void loginbuttonclick(Object Sender, EventArgs e)
        {
            login();
        }
        private void openbuttonclick(Object Sender, EventArgs e)
        {
            openformtc();
        }
        private void savebuttonclick(Object Sender, EventArgs e)
        {
            savetotc();
        }

        private void logoutbuttonclick(Object Sender, EventArgs e)
        {
            layout();
        }

    }
}
