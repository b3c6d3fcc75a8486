/// <summary>
/// How many features a template places, and on how many planes.
/// </summary>
public enum FeatureGenerationType
{
	OneFeatureOnePlane,
	OneFeatureTwoPlanes,
	TwoFeaturesOnePlane,
	TwoFeaturesTwoPlanes
}
