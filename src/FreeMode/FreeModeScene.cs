/*
 * Contract the router uses to make free mode visible and then signal that it appeared.
 */
namespace FreeMode
{
	public interface FreeModeScene
	{
		void SetVisible(bool visible);
		void OnDidAppear();
		void OnWillDisappear();
	}
}
