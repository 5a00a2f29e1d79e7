using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Xunit;
using Zalvodor.Framework;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The joins of Zalvodor.exe that only show when WPF runs it: what Container.Get asks for and what
    /// ViewLocator looks for. Mono has no PresentationFramework, and it loads a view model's field types as soon
    /// as the type is asked anything, so everything is read from the exe's metadata without loading a type.
    /// </summary>
    public class CompositionTests
    {
        private const string ExportAttribute = "System.ComponentModel.Composition.ExportAttribute";
        private const string ImportingConstructorAttribute = "System.ComponentModel.Composition.ImportingConstructorAttribute";

        /// <summary>
        /// The exe's own types by full name, with their base type, interfaces, attributes and constructors.
        /// </summary>
        private sealed class ExeMetadata
        {
            public readonly MetadataReader Md;
            public readonly Dictionary<string, TypeDefinition> Types = new Dictionary<string, TypeDefinition>();

            public ExeMetadata(MetadataReader md)
            {
                Md = md;
                foreach (var handle in md.TypeDefinitions)
                    Types[Name(handle)] = md.GetTypeDefinition(handle);
            }

            public string Name(EntityHandle handle)
            {
                if (handle.Kind == HandleKind.TypeDefinition)
                {
                    var type = Md.GetTypeDefinition((TypeDefinitionHandle)handle);
                    return Md.GetString(type.Namespace) + "." + Md.GetString(type.Name);
                }
                if (handle.Kind == HandleKind.TypeReference)
                {
                    var type = Md.GetTypeReference((TypeReferenceHandle)handle);
                    return Md.GetString(type.Namespace) + "." + Md.GetString(type.Name);
                }
                return null;
            }

            public string AttributeName(CustomAttribute attribute)
            {
                if (attribute.Constructor.Kind == HandleKind.MemberReference)
                    return Name(Md.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent);
                return Name(Md.GetMethodDefinition((MethodDefinitionHandle)attribute.Constructor).GetDeclaringType());
            }

            /// <summary>The type, its base types and every interface any of them declares.</summary>
            public HashSet<string> Ancestry(string name)
            {
                var names = new HashSet<string>();
                TypeDefinition type;
                while (name != null && names.Add(name) && Types.TryGetValue(name, out type))
                {
                    foreach (var impl in type.GetInterfaceImplementations())
                        names.Add(Name(Md.GetInterfaceImplementation(impl).Interface));
                    name = type.BaseType.IsNil ? null : Name(type.BaseType);
                }
                return names;
            }

            /// <summary>Contract type names of the type's [Export(typeof(X))] attributes.</summary>
            public IEnumerable<string> Exports(TypeDefinition type)
            {
                foreach (var handle in type.GetCustomAttributes())
                {
                    var attribute = Md.GetCustomAttribute(handle);
                    if (AttributeName(attribute) != ExportAttribute)
                        continue;
                    var blob = Md.GetBlobReader(attribute.Value);
                    blob.ReadUInt16(); // prolog
                    // A typeof argument is serialized as the type's name, assembly-qualified when not in this exe.
                    string contract = blob.ReadSerializedString();
                    if (contract != null)
                        yield return contract.Split(',')[0];
                }
            }

            /// <summary>MEF can build it: a class that is not abstract, with a parameterless or importing constructor.</summary>
            public bool Creatable(TypeDefinition type)
            {
                if ((type.Attributes & TypeAttributes.Abstract) != 0)
                    return false;
                return type.GetMethods().Select(Md.GetMethodDefinition).Where(m => Md.GetString(m.Name) == ".ctor").Any(ctor =>
                {
                    var signature = Md.GetBlobReader(ctor.Signature);
                    signature.ReadSignatureHeader();
                    return signature.ReadCompressedInteger() == 0
                           || ctor.GetCustomAttributes().Any(a => AttributeName(Md.GetCustomAttribute(a)) == ImportingConstructorAttribute);
                });
            }

            /// <summary>The T of every Container.Get&lt;T&gt;() call in the exe (each instantiation is a MethodSpec row).</summary>
            public HashSet<string> ContainerRequests()
            {
                var requests = new HashSet<string>();
                for (int row = 1; row <= Md.GetTableRowCount(TableIndex.MethodSpec); row++)
                {
                    var spec = Md.GetMethodSpecification(MetadataTokens.MethodSpecificationHandle(row));
                    if (spec.Method.Kind != HandleKind.MethodDefinition)
                        continue;
                    var method = Md.GetMethodDefinition((MethodDefinitionHandle)spec.Method);
                    if (Name(method.GetDeclaringType()) != typeof(Container).FullName || Md.GetString(method.Name) != "Get")
                        continue;
                    var instantiation = Md.GetBlobReader(spec.Signature);
                    instantiation.ReadSignatureHeader();
                    instantiation.ReadCompressedInteger(); // one type argument
                    if (instantiation.ReadSignatureTypeCode() == SignatureTypeCode.TypeHandle)
                        requests.Add(Name(instantiation.ReadTypeHandle()));
                }
                return requests;
            }
        }

        private static ExeMetadata Load(out PEReader pe)
        {
            pe = new PEReader(File.OpenRead(typeof(Container).Assembly.Location));
            return new ExeMetadata(pe.GetMetadataReader());
        }

        [Fact]
        public void Every_interface_the_container_is_asked_for_has_exactly_one_export_that_MEF_can_create()
        {
            PEReader pe;
            var exe = Load(out pe);
            using (pe)
            {
                var requests = exe.ContainerRequests();
                Assert.Contains(typeof(IShell).FullName, requests);

                var exports = exe.Types.SelectMany(t => exe.Exports(t.Value).Select(contract => new { Contract = contract, Part = t.Key })).ToList();
                // InitializeWithMef registers the one WindowManager itself, in its composition batch.
                exports.Add(new { Contract = typeof(IWindowManager).FullName, Part = "Zalvodor.Framework.WindowManager" });

                var faults = new List<string>();
                foreach (var contract in requests)
                {
                    var parts = exports.Where(e => e.Contract == contract).Select(e => e.Part).ToList();
                    if (parts.Count != 1)
                        faults.Add(contract + ": " + parts.Count + " exports");
                    else if (!exe.Ancestry(parts[0]).Contains(contract) || !exe.Creatable(exe.Types[parts[0]]))
                        faults.Add(contract + ": " + parts[0] + " cannot be created as one");
                }
                Assert.True(faults.Count == 0, string.Join("; ", faults));
            }
        }

        [Fact]
        public void Every_screen_view_model_has_the_view_ViewLocator_looks_for()
        {
            PEReader pe;
            var exe = Load(out pe);
            using (pe)
            {
                // What the shell, the windows and View.Model show: screens, child screens, the exported windows and
                // the benefit analyzer's before/after panes.
                var screens = exe.Types
                    .Where(t => t.Key.StartsWith("Zalvodor.ViewModels.") && t.Key.EndsWith("ViewModel")
                                && (t.Value.Attributes & TypeAttributes.Abstract) == 0)
                    .Where(t =>
                    {
                        var ancestry = exe.Ancestry(t.Key);
                        return ancestry.Contains(typeof(IScreen).FullName) || ancestry.Contains(typeof(IChildScreen).FullName)
                               || ancestry.Contains("Zalvodor.ViewModels.BeforeAndAfterDetailsViewModel") || exe.Exports(t.Value).Any();
                    })
                    .Select(t => t.Key)
                    .ToList();
                Assert.Contains("Zalvodor.ViewModels.ShellViewModel", screens);

                // ViewLocator's rule: the view model's full name without "Model".
                var missing = screens.Select(name => name.Replace("Model", string.Empty)).Where(view => !exe.Types.ContainsKey(view)).ToList();
                Assert.True(missing.Count == 0, "No view: " + string.Join(", ", missing));
            }
        }
    }
}
