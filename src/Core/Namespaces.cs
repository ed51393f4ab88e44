// Namespaces of the maker's libraries that the game's files import. Only BXPCoreUtil holds a type
// the game names (StringUtil, through a using alias); the others are imported and nothing from them
// is used, so they stand here empty.

namespace BXPCoreUtil
{
    /// <summary>
    /// String helpers of the core; the game only names the type, through an alias.
    /// </summary>
    public static class StringUtil
    {
    }
}

namespace BXP { }
namespace BXPCore { }
namespace FEngineCore { }
namespace IxteNorCoreUtil { }
namespace IXTENORCoreUtil { }
namespace Flow.Data { }
namespace InfiniteSpace { }
namespace AssemblyCSharp { }
namespace EveryplayDAO { }
namespace HOG { }

// Unity's scene namespace: the game imports it and uses nothing of it (the engine stand-in has no scenes to manage).
namespace UnityEngine.SceneManagement { }
