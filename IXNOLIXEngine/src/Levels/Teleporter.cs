namespace IXNOLIX.Engine.Levels
{
	/// <summary>
	/// A region that sends players to targetSpawn in the level named TargetLevel. The game state
	/// also uses one without a mask for a pending level change.
	/// </summary>
	public class Teleporter : Region
	{
		public string TargetLevel { get; set; }
		public string targetSpawn;

		/// <summary>
		/// Keeps the teleporter out of random picks, such as where helicopters arrive.
		/// </summary>
		public bool neverSelectAtRandom;

		public Teleporter()
		{
		}

		/// <summary>
		/// The write order must match Teleporter(LevelDeserializeContext).
		/// </summary>
		public override void Serialize(LevelSerializeContext context)
		{
			base.Serialize(context);
			context.bw.Write(TargetLevel ?? string.Empty);
			context.bw.Write(targetSpawn ?? string.Empty);
			context.bw.Write(neverSelectAtRandom);
		}

		public Teleporter(LevelDeserializeContext context) : base(context)
		{
			TargetLevel = context.br.ReadString();
			targetSpawn = context.br.ReadString();
			neverSelectAtRandom = context.br.ReadBoolean();
		}
	}
}
