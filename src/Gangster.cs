// The gang job (JobIndex.GangsterRed, GangsterGreen, GangsterBlue).
public class Gangster : Job {
}
