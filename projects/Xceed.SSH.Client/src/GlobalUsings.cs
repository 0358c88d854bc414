// 060's InteractiveSession names the connection message numbers MessageCode: they are the Core's packet ids.
global using MessageCode = Xceed.SSH.Core.SSHConstants.PacketID;
