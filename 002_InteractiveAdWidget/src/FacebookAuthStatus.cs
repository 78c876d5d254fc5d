/// <summary>
/// The answer of a Facebook login: signed in, signed in to an account that already has an online profile, or failed.
/// </summary>
public enum FacebookAuthStatus
{
	Success,
	AlreadyExists,
	Failed
}
