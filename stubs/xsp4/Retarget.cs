/*
 * Build tool for the xsp4 stand-in (see Tls.cs): copies xsp4.exe with every type reference in
 * Mono.Security.Protocol.Tls pointed at the XspTls assembly, and without its strong name, so that
 * the app domains xsp4 creates load this copy and not the one in the GAC.
 * Usage: Retarget.exe IN OUT
 */
using System.Linq;
using Mono.Cecil;

static class Retarget
{
    static void Main(string[] args)
    {
        ModuleDefinition module = ModuleDefinition.ReadModule(args[0]);
        AssemblyNameReference tls = new AssemblyNameReference("XspTls", new System.Version(0, 0, 0, 0));
        module.AssemblyReferences.Add(tls);
        foreach (TypeReference type in module.GetTypeReferences().Where(t => t.Namespace == "Mono.Security.Protocol.Tls"))
            type.Scope = tls;
        module.Assembly.Name.PublicKey = null;
        module.Attributes &= ~ModuleAttributes.StrongNameSigned;
        module.Write(args[1]);
    }
}
