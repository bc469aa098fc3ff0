/*
 * Runs in edit mode as well, holding a WWW request, an output directory and a completion callback.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpreadsheetDownloader : MonoBehaviour 
{
	private WWW _wwwRequest;
	private string _outputFileDir;
	private System.Action _completeCallback;
}
