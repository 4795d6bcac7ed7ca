/// <summary>
/// Input slots used as KeyInput.index. The trailing numbers are running member counts, so
/// Screenshot's value is 36.
/// </summary>
public enum Key {
	Fire, Zoom, Use, DefaultAction, Forward, Backward, YawLeft, YawRight, Left, Right, Jump, Slow, Fast, Crouch, //14
	Item1, Item2, Item3, Item4, Hands, Surrender, Horn, Reload, //22
	VoiceChat, GlobalChat, LocalChat, MissonMenu, CycleCamera, Map, //28
	CameraUp, CameraDown, CameraLeft, CameraRight, CameraIn, CameraOut, //34
	CameraZoomIn, CameraZoomOut, //36
	Screenshot //37
}
