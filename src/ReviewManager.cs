/*
 * Opens the Android store listing through a market URI built from the serialized package ID
 * whenever RequestReview is called.
 */
using UnityEngine;

public class ReviewManager : SingletonMonoBehaviour<ReviewManager>
{
	// Settings

	[SerializeField, Header ("-----各OSのID-----")]
	private int
		_iosID = 0;
	[SerializeField]
	private string
		_androidID = "jp.bridaro.StoryOfCats";

	// Fields

	private bool _canReviewInApp = false;

	// Properties

	public bool CanReviewInApp {
		get { return _canReviewInApp; }
	}

	// Methods

	protected override void Init ()
	{
		base.Init ();
	}

	public void RequestReview ()
	{
        Application.OpenURL("market://details?id="+ _androidID);
	}
}
