namespace PRJ
{
	/// <summary>Tutorial steps (userdata.tutorial_step); 100 is the end.</summary>
	public enum TutorialState
	{
		Battle = 1,
		Battle_end = 2,
		Input = 3,
		AdvHome1 = 4,
		AdvHome2 = 5,
		AdvGacha1 = 6,
		Gacha = 7,
		AdvGacha2 = 8,
		AdvGacha3 = 9,
		Map2 = 10,
		Map3 = 11,
		Complete = 100,
	}

	public enum GuideMaskType
	{
		Touch,
		Flick,
		Large,
		Point,
	}

	public enum ArrowDispPos
	{
		top,
		bottom,
		left,
		right,
	}

	/// <summary>Where the tutorial's message plate sits.</summary>
	public enum PlatePosition
	{
		Top,
		Middle,
		Bottom,
	}
}
