/// <summary>
/// Something the rewind puts back: Record takes a snapshot, Restore returns to it, and
/// RestoreAfterRocketRestore runs once the rocket has been restored.
/// </summary>
public interface iRewindable
{
	void Restore();
	void RestoreAfterRocketRestore();
	void Record();
}
