// Namespaces of the workload engine libraries (ExchDBBkp, SharepointLib.dll, OracleLib.dll,
// office365lib.dll). AdvancedBackup imports them but uses none of their types; the engines
// themselves are not part of this build.
namespace ExchDBBkp
{
}

namespace SharepointLib
{
}

namespace OracleLib
{
}

namespace office365lib
{
}
