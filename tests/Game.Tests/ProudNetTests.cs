using Nettention.Proud;
using Xunit;

public class ProudNetTests
{
	[Fact]
	public void GameStub_ReadsTheArgumentsInOrder_AndLeavesOtherRmisAlone()
	{
		var stub = new mivovex.Stub();
		new NetClient().AttachStub(stub);
		string gotName = null, gotChat = null;
		int gotRank = 0, gotType = 0;
		stub.AckChat = (remote, ctx, name, chat, rank, chatType) =>
		{
			gotName = name; gotChat = chat; gotRank = rank; gotType = chatType;
			return true;
		};

		Message msg = new Message();
		msg.Write(mivovex.Common.AckChat);
		Marshaler.Write(msg, "용사");
		Marshaler.Write(msg, "안녕, world");
		Marshaler.Write(msg, 12);
		Marshaler.Write(msg, 3);
		Message received = new Message(msg.Data, msg.Length);
		Assert.True(stub.ProcessReceivedMessage(new ReceivedMessage(HostID.HostID_Server, received), null));
		Assert.Equal(("용사", "안녕, world", 12, 3), (gotName, gotChat, gotRank, gotType));

		Message other = new Message();
		other.Write((RmiID)9999);
		Marshaler.Write(other, 1);
		Assert.False(stub.ProcessReceivedMessage(new ReceivedMessage(HostID.HostID_Server, other), null));
		Assert.Equal(0, other.ReadOffset);
	}
}
