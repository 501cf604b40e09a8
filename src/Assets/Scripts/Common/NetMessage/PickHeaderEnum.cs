/// <summary>
/// Three header picking sources, with SystemHeader as the default zero value.
/// </summary>
public enum PickHeaderEnum
{
	SystemHeader,
	FromAlbumb,
	FromCamera,
}
