// The namespace that WebManageDataDetails.cs imports; no type of this library lives in it.
namespace RemoteManagement.Connect
{
}
