/*
 * Supplies pages with their view models. Four are created through Lazy on first access and then
 * reused for as long as the locator lives, while Debug is built again from PackageService.Instance
 * on every read.
 */
using System;

namespace DrabeTia.Page.ViewModels;

public class ViewModelLocator
{
    private readonly Lazy<GuestInvitationViewModel> _guestInvitation;
    private readonly Lazy<NewUserRecommendViewModel> _newUserRecommend;
    private readonly Lazy<SystemSettingViewModel> _systemSettingViewModel;
    private readonly Lazy<FavouritePageViewModel> _favouritePage;
    public GuestInvitationViewModel GuestInvitation => _guestInvitation.Value;
    public NewUserRecommendViewModel NewUserRecommend => _newUserRecommend.Value;
    public SystemSettingViewModel SystemSettingViewModel => _systemSettingViewModel.Value;

    /// <summary>
    /// Each read constructs a new DebugViewModel, so two reads return separate objects.
    /// </summary>
    public DebugViewModel Debug => new DebugViewModel(PackageService.Instance);
    public FavouritePageViewModel FavouritePage => _favouritePage.Value;
    
    public ViewModelLocator()
    {
        _guestInvitation = new Lazy<GuestInvitationViewModel>(() => new GuestInvitationViewModel());
        _newUserRecommend= new Lazy<NewUserRecommendViewModel>(() => new NewUserRecommendViewModel());
        // With no factory, Lazy calls the parameterless constructor; passing true makes creation
        // thread-safe.
        _systemSettingViewModel = new Lazy<SystemSettingViewModel>(true);
        _favouritePage= new Lazy<FavouritePageViewModel>();
    }
}
