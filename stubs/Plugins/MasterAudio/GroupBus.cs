// Stands in for MasterAudio's GroupBus: a named bus whose volume scales the sound groups routed to it.
public class GroupBus {
	internal string busName;
	public float volume = 1f;

	public GroupBus(string busName) {
		this.busName = busName;
	}
}
