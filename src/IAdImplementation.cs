/*
 * Contract for an ad backend that initializes and displays an ad, reporting the outcome through a
 * completion callback or an error callback.
 */
using System;

public interface IAdImplementation
{
	void Initialize();

	void DisplayAd( Action on_completed, Action on_error );
}
