// Which text input the local player is typing into.
public enum TypingState { None, Local, Global }
