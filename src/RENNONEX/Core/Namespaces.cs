// Engine namespaces that some files import by a using directive without using a type of them.
namespace RENNONEX.Core.Animation.EasingFunctions { internal static class EasingFunctionsNamespace { } }
namespace RENNONEX.Core.Diagnostics { internal static class DiagnosticsNamespace { } }
namespace RENNONEX.Core.Easings { internal static class EasingsNamespace { } }
namespace RENNONEX.Core.Input { internal static class InputNamespace { } }
namespace RENNONEX.Core.Particles { internal static class ParticlesNamespace { } }
namespace RENNONEX.Core.Popup { internal static class PopupNamespace { } }
namespace RENNONEX.Core.Solids { internal static class SolidsNamespace { } }
namespace RENNONEX.Logic.Data { internal static class DataNamespace { } }
namespace RENNONEX.Menu.MoreGames { internal static class MoreGamesNamespace { } }
namespace Aztec.Interfaces { internal static class InterfacesNamespace { } }
namespace Aztec.Screens { internal static class ScreensNamespace { } }
namespace Aztec.Core.Screens { internal static class CoreScreensNamespace { } }
