// Namespaces that files import but whose types no file uses; they only have to exist.
namespace Shared { }
namespace Mirror { }
namespace Sollevik.Core.MeshAndMaterial { }
namespace Sollevik.Core.DebugSystem { }
namespace Sollevik.Core.FraktalGenerator { }
// The engine's, imported by TextScriptViewModel.cs.
namespace UnityEngine.Assertions.Comparers { }
