/// <summary>
/// Handler signature reporting, by name, which property changed on a sender object.
/// </summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
