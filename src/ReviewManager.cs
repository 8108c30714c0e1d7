/*
 * This is a plain class, not a component, so it is created with new.
 */
using UnityEngine;

public class ReviewManager
{

    bool _canReviewInApp = false;

    public ReviewManager()
    {

    }

    public void RequestReview()
    {

    }
}
