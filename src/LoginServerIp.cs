/// <summary>
/// Which login server a build uses (GameVersion). Login.InitLoginServerIp gives each listed
/// server its address; Local, the server on this machine, keeps NetworkHandler's address.
/// </summary>
public enum LoginServerIp
{
    ClientPrivate,
    ServerPrivate,
    StagingServer,
    LiveServer,
    SC_Audit,
    Local,
}
