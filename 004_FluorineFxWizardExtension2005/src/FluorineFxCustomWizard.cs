/*
 * Visual Studio template wizard that, once a project has been generated, links it to the
 * FluorineFx libraries located through the registry. ProjectFinishedGenerating branches on the
 * project kind. A web site gets four assembly references, item templates from the install
 * directory and the user's Documents folder, and references to every other project in the
 * solution. Any other project gets only FluorineFx.dll, through VSProject2. Missing keys, a wrong
 * project type or any exception are shown in a message box instead of being thrown, and the other
 * IWizard members do nothing.
 */
using System;
using EnvDTE;
using VsWebSite;
using Microsoft.Win32;
using Microsoft.VisualStudio.TemplateWizard;
using VSLangProj80;
using VSLangProj;

namespace FluorineFxWizardExtension2005
{
	class FluorineFxCustomWizard : IWizard 
	{
		#region IWizard Members
		public void BeforeOpeningFile(ProjectItem projectItem)
		{
		}

		public void ProjectFinishedGenerating(Project project)
		{
			try
			{
				// If the project is a website project (internally VsWebSite.VSWebSite type) then
				// add project references; otherwise (a normal web project) add a reference to the DLL
				VsWebSite.VSWebSite vsWebSite = project.Object as VsWebSite.VSWebSite;
				if ( vsWebSite != null )
				{
					// Add references
					RegistryKey keyLibrary = GetLibraryRegistryKey();
					if ( keyLibrary != null )
					{
						// GetValue("") reads the key's default value, which holds the assembly
						// directory; if that value is missing or not a string, Path.Combine
						// receives null and throws, which ends in the catch below.
						object valueLibraryDir = keyLibrary.GetValue( "" );
						keyLibrary.Close();
						string fileName = System.IO.Path.Combine( valueLibraryDir as string, "FluorineFx.dll" );
						vsWebSite.References.AddFromFile( fileName );

						fileName = System.IO.Path.Combine( valueLibraryDir as string, "FluorineFx.ServiceBrowser.dll" );
						vsWebSite.References.AddFromFile( fileName );

						fileName = System.IO.Path.Combine( valueLibraryDir as string, "log4net.dll" );
						vsWebSite.References.AddFromFile( fileName );

						fileName = System.IO.Path.Combine( valueLibraryDir as string, "ICSharpCode.SharpZipLib.dll" );
						vsWebSite.References.AddFromFile( fileName );
					}
					else
					{
						System.Windows.Forms.MessageBox.Show( "Search path for assemblies not found!", "FluorineFx Wizard Error" );
					}

					// Get the install directory for FluorineFx
					RegistryKey rkFluorineFxPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\FluorineFx");
					if ( rkFluorineFxPath != null )
					{
						// Add file item templates
						object value = rkFluorineFxPath.GetValue( "" );
						rkFluorineFxPath.Close();
						string installDir = value as string;
						// The install directory's Templates folder is added as project items; a
						// null default value here also ends in the catch.
						vsWebSite.Project.ProjectItems.AddFromDirectory( System.IO.Path.Combine( installDir, @"Templates" ) );
					}
					else
					{
						System.Windows.Forms.MessageBox.Show( "FluorineFx install path not found!", "FluorineFx Wizard Error" );
					}

					string templateSubPath = @"FluorineFx\Templates";
					string userPath = System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal );
					string templatePath = System.IO.Path.Combine( userPath, templateSubPath );
					// User templates under Documents\FluorineFx\Templates are added only when that
					// folder exists and holds at least one subfolder.
					if ( System.IO.Directory.Exists( templatePath ) )
					{
						string[] directories = System.IO.Directory.GetDirectories( templatePath );
						if ( directories != null && directories.Length > 0 )
						{
							// Add file item templates
							vsWebSite.Project.ProjectItems.AddFromDirectory( templatePath );
						}
					}

					DTE dte = project.DTE;
					foreach ( Project proj in dte.Solution.Projects )
					{
						// Skips the newly created project so it is never referenced by itself, and
						// skips null entries.
						if ( proj != null && proj != project)
						{
							vsWebSite.References.AddFromProject( proj );
						}
					}
				}
				else
				{
					// Add references
					RegistryKey keyLibrary = GetLibraryRegistryKey();
					if ( keyLibrary != null )
					{
						object valueLibraryDir = keyLibrary.GetValue( "" );
						keyLibrary.Close();
						string fileName = System.IO.Path.Combine( valueLibraryDir as string, "FluorineFx.dll" );

						// Only a VSProject2 exposes the References collection used here; other
						// project objects get an error message and no reference.
						VSProject2 vsProject = project.Object as VSProject2;
						if ( vsProject != null )
						{
							vsProject.References.Add( fileName );
						}
						else
						{
							System.Windows.Forms.MessageBox.Show( "Not a VSLangProj80.VSProject2 type!", "FluorineFx Wizard Error" );
						}
					}
					else
					{
						System.Windows.Forms.MessageBox.Show( "Search path for assemblies not found!", "FluorineFx Wizard Error" );
					}
				}
			}
			catch( Exception e )
			{
				System.Windows.Forms.MessageBox.Show( e.Message, "FluorineFx Wizard Error" );
			}
		}

		/// <summary>
		/// Tries the 2.0 assembly folder key before the 3.5 one and returns null when neither
		/// exists; the caller owns the open key and closes it after reading it.
		/// </summary>
		private RegistryKey GetLibraryRegistryKey()
		{
			RegistryKey rkNETPath = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\FluorineFx 2.0" );
			if ( rkNETPath != null )
				return rkNETPath;
			rkNETPath = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\FluorineFx 3.5" );
			return rkNETPath;
		}

		public void ProjectItemFinishedGenerating(ProjectItem projectItem)
		{
		}

		public void RunFinished()
		{
		}

		public void RunStarted(object automationObject, System.Collections.Generic.Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
		{
		}

		/// <summary>
		/// Returning true lets every item in the template be added.
		/// </summary>
		public bool ShouldAddProjectItem(string filePath)
		{
			return true;
		}
		#endregion
	}
}
