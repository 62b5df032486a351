using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;
using Microsoft.Win32;
using VSLangProj80;
using VsWebSite;
using Members = System.Collections.Generic.Dictionary<string, System.Func<object[], object>>;

namespace Examples
{
    /// <summary>
    /// Does Visual Studio's part for the FluorineFx project-template wizard, with stand-in project
    /// objects that record what the wizard adds.
    /// </summary>
    public static class WizardHost
    {
        public const string LibraryKey = @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\FluorineFx 2.0";
        public const string InstallKey = @"SOFTWARE\FluorineFx";

        /// <summary>
        /// Writes the registry keys that an install writes: the folder of the library's assemblies
        /// and the install folder, which holds Templates.
        /// </summary>
        public static void Install(string libraryFolder, string installFolder)
        {
            Directory.CreateDirectory(Path.Combine(installFolder, "Templates"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LibraryKey))
                key.SetValue("", libraryFolder);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstallKey))
                key.SetValue("", installFolder);
        }

        /// <summary>
        /// Creates the wizard from its full class name, as Visual Studio does, and runs it for a new
        /// web site (in a solution that holds another project) or web application project. Returns
        /// one line for each reference and item folder that the wizard added.
        /// </summary>
        public static List<string> Run(bool webSite)
        {
            List<string> added = new List<string>();
            Type type = Type.GetType("FluorineFxWizardExtension2005.FluorineFxCustomWizard, FluorineFxWizardExtension2005", true);
            IWizard wizard = (IWizard)Activator.CreateInstance(type);

            Project project = null;
            Project other = StandIn.Create<Project>(new Members { { "get_Name", a => "ClassLibrary1" } });
            Projects projects = StandIn.Create<Projects>(new Members { { "GetEnumerator", a => new[] { project, other }.GetEnumerator() } });
            Solution solution = StandIn.Create<Solution>(new Members { { "get_Projects", a => projects } });
            DTE dte = StandIn.Create<DTE>(new Members { { "get_Solution", a => solution } });
            object projectObject;
            if (webSite)
            {
                ProjectItems items = StandIn.Create<ProjectItems>(new Members
                {
                    { "AddFromDirectory", a => { added.Add("item folder: " + a[0]); return null; } }
                });
                AssemblyReferences references = StandIn.Create<AssemblyReferences>(new Members
                {
                    { "AddFromFile", a => { added.Add("reference: " + a[0]); return null; } },
                    { "AddFromProject", a => { added.Add("project reference: " + ((Project)a[0]).Name); return null; } }
                });
                projectObject = StandIn.Create<VSWebSite>(new Members
                {
                    { "get_References", a => references },
                    { "get_Project", a => project }
                });
                project = StandIn.Create<Project>(new Members
                {
                    { "get_Name", a => "WebSite1" },
                    { "get_Object", a => projectObject },
                    { "get_DTE", a => dte },
                    { "get_ProjectItems", a => items }
                });
            }
            else
            {
                VSLangProj.References references = StandIn.Create<VSLangProj.References>(new Members
                {
                    { "Add", a => { added.Add("reference: " + a[0]); return null; } }
                });
                projectObject = StandIn.Create<VSProject2>(new Members { { "get_References", a => references } });
                project = StandIn.Create<Project>(new Members
                {
                    { "get_Name", a => "WebApplication1" },
                    { "get_Object", a => projectObject },
                    { "get_DTE", a => dte }
                });
            }

            Dictionary<string, string> replacements = new Dictionary<string, string> { { "$projectname$", project.Name } };
            wizard.RunStarted(dte, replacements, WizardRunKind.AsNewProject, new object[0]);
            wizard.ProjectFinishedGenerating(project);
            wizard.RunFinished();
            return added;
        }
    }
}
