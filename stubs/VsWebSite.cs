// Stand-in for Visual Studio's VsWebSite.Interop assembly, which no registry here serves: only the
// members that FluorineFxCustomWizard calls. Visual Studio (here the `wizard` example) implements them.
namespace VsWebSite
{
    public interface VSWebSite
    {
        AssemblyReferences References { get; }
        EnvDTE.Project Project { get; }
    }

    public interface AssemblyReferences
    {
        void AddFromFile(string bstrPath);
        void AddFromProject(EnvDTE.Project pProj);
    }
}
