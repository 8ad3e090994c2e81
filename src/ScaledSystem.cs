namespace CrewScaling
{
	/// <summary>
	/// The scaled systems, each with its own switch and K in Config.
	/// </summary>
	public enum ScaledSystem
	{
		RankXp,
		CustomerUnlocks,
		CartelInfluence,
		CartelQuota,
		AmbushFrequency,
		AmbushSize,
		PolicePressure,
		DealVolume,
		Laundering,
		SupplierLimits,
		Prices
	}
}
