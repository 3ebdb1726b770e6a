// The start: a short host program that plays ZwCAD's part. It opens the drawing named on its
// command line, loads HelloTeamcenter.dll, and runs the commands typed at its prompt on the
// Windows Forms thread, as the CAD program's command line would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Runtime;
using CadApplication = ZwSoft.ZwCAD.ApplicationServices.Application;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        CadApplication.DocumentManager.Open(args[0], false);
        Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HelloTeamcenter.dll"));
        var commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (Type type in plugin.GetTypes())
        {
            if (typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract)
                ((IExtensionApplication)Activator.CreateInstance(type, true)).Initialize();
            foreach (MethodInfo method in type.GetMethods())
                foreach (CommandMethodAttribute attribute in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    commands[attribute.GlobalName] = method;
        }

        // One instance of a command class for each document, as the CAD program keeps them.
        var instances = new Dictionary<Tuple<Document, Type>, object>();
        var ui = new Control();
        ui.CreateControl();
        new Thread(() =>
        {
            string line;
            while (true)
            {
                Console.Write("命令: ");
                if ((line = Console.ReadLine()) == null || line.Trim().Equals("QUIT", StringComparison.OrdinalIgnoreCase))
                    break;
                string name = line.Trim();
                if (name.Length == 0)
                    continue;
                if (!commands.TryGetValue(name, out MethodInfo method))
                {
                    Console.WriteLine("未知命令: " + name);
                    continue;
                }
                ui.Invoke((MethodInvoker)delegate
                {
                    var key = Tuple.Create(CadApplication.DocumentManager.MdiActiveDocument, method.DeclaringType);
                    if (!instances.TryGetValue(key, out object target))
                        instances[key] = target = Activator.CreateInstance(method.DeclaringType);
                    try
                    {
                        method.Invoke(target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.WriteLine(e.InnerException);
                    }
                });
            }
            ui.BeginInvoke((MethodInvoker)System.Windows.Forms.Application.Exit);
        }) { IsBackground = true }.Start();
        System.Windows.Forms.Application.Run();
    }
}
