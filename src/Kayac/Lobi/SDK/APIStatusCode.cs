/*
 * Status codes with Success at 0 and errors numbered 100 to 102.
 */
namespace Kayac.Lobi.SDK
{
	public enum APIStatusCode
	{
		Success,
		NetworkError = 100,
		ResponseError,
		FatalError
	}
}
