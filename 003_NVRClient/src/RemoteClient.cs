using XnetModel;
using NVRClient.Server;

namespace NVRClient
{
}
