// Stands in for the NGUI kit: UISlicedSprite, a sprite drawn as nine slices so its border keeps its size.
public class UISlicedSprite : UISprite
{
}
