using NVRClient.Server;

namespace NVRClient
{
}
