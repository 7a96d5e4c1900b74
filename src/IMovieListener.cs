/*
 * Told by the movie player's owner when a full-screen movie has finished.
 */
public interface IMovieListener
{
	void HandleMovieFinished();
}
