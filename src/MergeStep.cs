/// <summary>
/// One recipe of a widget: meeting otherName makes resultName.
/// </summary>
[System.Serializable]
public class MergeStep {
	public string otherName;
	public string resultName;

	public MergeStep(string otherName, string resultName) {
		this.otherName = otherName;
		this.resultName = resultName;
	}
}
