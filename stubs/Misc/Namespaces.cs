// Stand-in for namespaces that src/ only imports; each holds one placeholder type so the imports resolve.
namespace Sample.Data { public static class Placeholder { } }
namespace Scorpion { public static class Placeholder { } }
namespace path { public static class Placeholder { } }
namespace CodeControl { public static class Placeholder { } }
namespace FlurryAnalyticsWrapper { public static class Placeholder { } }
namespace DG.Tweening.Core { public static class Placeholder { } }
