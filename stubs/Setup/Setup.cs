// Stand-in for the setup runtime (Windows Installer, InstallUtil): calls Install or Uninstall
// on an assembly's [RunInstaller(true)] classes with "dir" set to the assembly's folder.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

static class Setup
{
    static void Main(string[] args)
    {
        foreach (Type type in Assembly.LoadFrom(args[1]).GetTypes())
        {
            if (!RunInstallerAttribute.Yes.Equals(TypeDescriptor.GetAttributes(type)[typeof(RunInstallerAttribute)]))
                continue;
            Installer installer = (Installer)Activator.CreateInstance(type);
            // Set directly: Mono's InstallContext lower-cases the values it parses.
            installer.Context = new InstallContext();
            installer.Context.Parameters["dir"] = Path.GetDirectoryName(Path.GetFullPath(args[1]));
            if (args[0] == "install")
                installer.Install(new Hashtable());
            else
                installer.Uninstall(new Hashtable());
            Console.WriteLine(args[0] + ": " + type);
        }
    }
}
