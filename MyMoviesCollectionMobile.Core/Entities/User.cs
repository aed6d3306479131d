/*
 * User data returned by the user service, including any errors reported by the API.
 */
using System.Collections.Generic;

namespace MyMoviesCollectionMobile.Core.Entities
{
	public class User
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public string Email { get; set; }

		public string FacebookId { get; set; }

		public virtual string Token { get; set; }

		/// <summary>
		/// Carries the API's error messages instead of an exception.
		/// </summary>
		public List<string> Errors { get; set; }
	}
}
